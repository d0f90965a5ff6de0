/*
 * Builds the connector configuration from the static client settings. The client certificate comes
 * either from a file path or from Base64 data, and the server certificates come from the PEM
 * certificate service. GetConfigurationAsync does all the work synchronously and hands back an
 * already completed task. Reading a file goes through the PEM service, which keeps the loaded
 * certificate as its own state, so the read must happen before ClientCertificate is taken from it.
 */
using System.Security.Cryptography.X509Certificates;
using GematikAdapter.TiCommunication.Implementation.Connector;
using GematikAdapter.TiCommunication.Implementation.Connector.Interfaces;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services
{
    /// <summary>
    ///     <see cref="ITiConnectorConfigurationProvider">ITiConnectorConfigurationProvider</see> that derives its information from
    ///     the configuration.
    /// </summary>
    internal class StaticTiConnectorConfigurationProvider : ITiConnectorConfigurationProvider
    {
        /// <summary>
        /// Used by both ReadCertificateFile and GetConfigurationAsync; it holds the loaded client
        /// certificate and the server certificates between calls.
        /// </summary>
        private readonly IPemCertificateService _pemCertificateService;
        private readonly MilaRoClientConfig _config;

        /// <summary>
        /// Constructor for StaticTiConnectorConfigurationProvider
        /// </summary>
        /// <param name="pemCertificateService">For Reading certificates in pem format</param>
        /// <param name="config">For reading settings from the config</param>
        public StaticTiConnectorConfigurationProvider(IPemCertificateService pemCertificateService, MilaRoClientConfig config)
        {
            _pemCertificateService = pemCertificateService;
            _config = config;
        }

        /// <summary>
        /// Get the complete Ticonnector configuration
        /// </summary>
        /// <returns>The Ticonnector configuration</returns>
        /// <exception cref="Exception">If no file path or Base64 Certificate is provided.</exception>
        public Task<TiConnectorConfiguration> GetConfigurationAsync()
        {
            string? certificateFile = _config.TiConnectorConfiguration.TiConnector.CertificateFile.Path;
            string? certificateData = _config.TiConnectorConfiguration.TiConnector.CertificateFile.CertificateData;
            string? password = _config.TiConnectorConfiguration.TiConnector.CertificateFile.Password;
            string? serviceUri = _config.TiConnectorConfiguration.TiConnector.ServiceUri;
            string? mandantId = _config.TiConnectorConfiguration.TiConnector.MandantId;
            string? clientSystemId = _config.TiConnectorConfiguration.TiConnector.ClientSystemId;
            string? workplaceId = _config.TiConnectorConfiguration.TiConnector.WorkplaceId;

            // A file path wins over Base64 data when both are set, and an empty string counts as
            // absent, the same as null. The password, which may be null, goes to whichever source
            // is used.
            X509Certificate2 clientCertificate;
            if (!string.IsNullOrEmpty(certificateFile))
            {
                clientCertificate = ReadCertificateFile(certificateFile, password);
            }
            else if (!string.IsNullOrEmpty(certificateData))
            {
                clientCertificate = new X509Certificate2(Convert.FromBase64String(certificateData), password);
            }
            else
            {
                throw new Exception("Unable to initialize client certificate. Neither a file path nor Base64 certificate data is provided.");
            }

            // The timeout setting is multiplied by 1000 to give milliseconds, so 30 seconds
            // becomes 30000. The server certificates are whatever the PEM service holds at this
            // moment.
            var configuration = new TiConnectorConfiguration
            {
                ServiceUri = new Uri(serviceUri),
                TenantId = mandantId,
                ClientSystemId = clientSystemId,
                WorkplaceId = workplaceId,
                SendTimeout = _config.TiConnectorConfiguration.TiConnector.SendTimeoutSeconds * 1000,
                MaxReceivedMessageSize = _config.TiConnectorConfiguration.TiConnector.MaxReceivedMessageSize,
                ClientCertificate = clientCertificate,
                ServerCertificates = _pemCertificateService.ServerCertificates,
            };
            // The result is already known, so the task is completed before it is returned and
            // awaiting it does not wait.
            var taskcompletionsource = new TaskCompletionSource<TiConnectorConfiguration>();
            taskcompletionsource.SetResult(configuration);
            return taskcompletionsource.Task;
        }


        /// <summary>
        /// Relies on the PEM service keeping the file it just read as its ClientCertificate. The
        /// two calls must stay in this order, or the returned value would not reflect this file.
        /// </summary>
        private X509Certificate2 ReadCertificateFile(string certificateFile, string? certificatePassword)
        {
            _pemCertificateService.ReadCertificateFile(certificateFile, certificatePassword);
            return _pemCertificateService.ClientCertificate;
        }


        public void SetConfiguration(string url, string tenantId, string clientSystemId, string defaultWorkstationId, X509Certificate2? clientCert, X509Certificate2Collection serverCertificates, List<TiConnectorConfigurationWorkstation> workstations)
        {
            
        }
    }
}
