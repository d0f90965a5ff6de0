using System.Security.Cryptography.X509Certificates;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

/// <summary>
/// Run-time connector settings. ServiceUri is the service directory; SendTimeout is in milliseconds.
/// </summary>
public class TiConnectorConfiguration
{
    public Uri ServiceUri { get; set; }
    public string TenantId { get; set; }
    public string ClientSystemId { get; set; }
    public string WorkplaceId { get; set; }
    public int SendTimeout { get; set; }
    public long MaxReceivedMessageSize { get; set; }
    public X509Certificate2 ClientCertificate { get; set; }
    public X509Certificate2Collection ServerCertificates { get; set; }
    public List<TiConnectorConfigurationWorkstation> Workstations { get; set; }
}
