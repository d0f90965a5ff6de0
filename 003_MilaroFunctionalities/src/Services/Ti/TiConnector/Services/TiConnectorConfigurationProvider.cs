/*
 * Holds a connector configuration that is supplied at run time through SetConfiguration and hands
 * it out through GetConfigurationAsync, which waits until one has been set. Timeout and message
 * size still come from the static client settings.
 */
using System.Security.Cryptography.X509Certificates;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services
{
    /// <summary>
    /// <see cref="ITiConnectorConfigurationProvider">ITiConnectorConfigurationProvider</see> that can be filled with information at
    /// run time.
    /// </summary>
    public class TiConnectorConfigurationProvider : ITiConnectorConfigurationProvider
    {
        /// <summary>
        /// Null until SetConfiguration runs; each call replaces it with a new object.
        /// </summary>
        private TiConnectorConfiguration? _configuration;

        private readonly MilaRoClientConfig _config;


        public TiConnectorConfigurationProvider(MilaRoClientConfig config)
        {
            _config = config;
        }

        public async Task<TiConnectorConfiguration?> GetConfigurationAsync()
        {
            // Checks every 10 seconds, so a caller may wait up to that long after the value is
            // set, and the call never returns if the value is not set.
            while (_configuration == null)
            {
                await Task.Delay(10000);
            }
            
            return _configuration;
        }

        public void SetConfiguration(string url, string tenantId, string clientSystemId, string workstationId, X509Certificate2? clientCert, X509Certificate2Collection serverCertificates, List<TiConnectorConfigurationWorkstation> workstations)
        {
            // The timeout setting is multiplied by 1000, so 30 seconds becomes 30000 milliseconds.
            _configuration = new TiConnectorConfiguration
            {
                ServiceUri = new Uri(url),
                TenantId = tenantId,
                ClientSystemId = clientSystemId,
                WorkplaceId = workstationId,
                SendTimeout = _config.TiConnectorConfiguration.TiConnector.SendTimeoutSeconds*1000,
                MaxReceivedMessageSize = _config.TiConnectorConfiguration.TiConnector.MaxReceivedMessageSize,
                ClientCertificate = clientCert,
                ServerCertificates = serverCertificates,
                Workstations = workstations
            };
        }
    }
}
