/*
 * Checks whether connector settings entered at run time actually work, by loading their
 * certificates and calling the connector's service directory over mutual TLS. The PEM certificate
 * service is loaded first. Both the runtime configuration provider and the HTTP client then read
 * the client and server certificates from it, so that read has to come first. Any failure ends as
 * false with a logged message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using GematikAdapter.TiCommunication.Implementation.Connector;
using GematikAdapter.TiCommunication.Implementation.Connector.Interfaces;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services
{
    public class TiConfigurationService : ITiConfigurationService
    {
        private readonly IPemCertificateService _pemCertificateService;
        private readonly ICertificateValidatorProvider _certificateValidatorProvider;
        private readonly IHttpClientFactoryWithHandler _httpClientFactoryWithHandler;
        private readonly MilaRoClientConfig _config;
        private readonly ILogger<TiConfigurationService> _logger;

        public TiConfigurationService(IPemCertificateService pemCertificateService, ICertificateValidatorProvider certificateValidatorProvider,
            IHttpClientFactoryWithHandler httpClientFactoryWithHandler, MilaRoClientConfig config, ILogger<TiConfigurationService> logger)
        {
            _pemCertificateService = pemCertificateService;
            _certificateValidatorProvider = certificateValidatorProvider;
            _httpClientFactoryWithHandler = httpClientFactoryWithHandler;
            _config = config;
            _logger = logger;
        }

        public async Task<bool> TestConfiguration(TiConfiguration configuration)
        {
            try
            {
                // Fills the PEM service with certificates decoded from the Base64 text; every step
                // below reads them back from it.
                _pemCertificateService.ReadBase64PemCertificate(configuration.Certificate, configuration.Password);

                // A new provider built here holds only the tested values, with an empty
                // workstation id and an empty workstation list.
                var connectorConfigurationProvider = new TiConnectorConfigurationProvider(_config);
                connectorConfigurationProvider.SetConfiguration(configuration.ConnectorUri.ToString(), configuration.TenantId,
                    configuration.ClientSystemId, "",
                    _pemCertificateService.ClientCertificate, _pemCertificateService.ServerCertificates, new List<TiConnectorConfigurationWorkstation>());

                var tiConnectorServiceDirectory = new TiConnectorServiceDirectoryHttpClient(BuildHttpClient(), connectorConfigurationProvider);
                // Success means this request completed; its result is discarded.
                await tiConnectorServiceDirectory.GetConnectorServices();
            }
            catch (CryptographicException e)
            {
                _logger.LogError("Error while trying to load certificate: "+e.Message);
                return false;
            }
            catch (Exception e)
            {
                _logger.LogError("Error while trying to test provided configuration: "+e.Message);
                return false;
            }
            

            return true;
        }

        /// <summary>
        /// The client presents the PEM service's client certificate and accepts the server only if
        /// the validator built from the loaded server certificates does. So it must be called after
        /// those certificates are read.
        /// </summary>
        private HttpClient BuildHttpClient()
        {
            X509CertificateValidator validator = _certificateValidatorProvider.GetCertificateValidator(_pemCertificateService.ServerCertificates);
            return _httpClientFactoryWithHandler.CreateHttpClient(
                HttpClientFactoryWithHandler.MutualTlsHandler(_pemCertificateService.ClientCertificate, validator));
        }
    }
}
