/*
 * Stores and returns the connector configuration: the setter takes the URL, the tenant, client
 * system and workstation ids, the client and server certificates and a workstation list, and the
 * getter may return null.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface ITiConnectorConfigurationProvider
{
    /// <summary>
    /// The result is nullable, so callers must handle a missing configuration.
    /// </summary>
    public Task<TiConnectorConfiguration?> GetConfigurationAsync();
    public void SetConfiguration(
        string url,
        string tenantId,
        string clientSystemId,
        string workstationId,
        X509Certificate2 clientCert,
        X509Certificate2Collection serverCertificates,
        List<TiConnectorConfigurationWorkstation> workstations);
}
