/*
 * Groups the connector settings, each class with its own defaults: an enable switch, the event
 * address and port, a UseCetpAuth flag, a reload provider, and the connector's service,
 * certificate and identity values.
 */
namespace Milaro.Functionalities.Models.TiConnector;

public class TiConnectorConfiguration
{
    public bool EnableTi { get; set; }
    public string EventIpAddress { get; set; }
    public int EventPort { get; set; } = 45678;
    public bool UseCetpAuth { get; set; } = true;
    public ConfigurationProvider ConfigurationProvider { get; set; } = new();
    public TiConnector TiConnector { get; set; } = new();
}

public class TiConnector
{
    public string ServiceUri { get; set; } = "https://kocobox/connector.sds";
    /// <summary>
    /// The property is get-only, so the certificate object can't be replaced, but its path,
    /// password and data can still be set.
    /// </summary>
    public CertificateFile CertificateFile { get; } = new();
    public TimeSpan SubscriptionsInterval { get; init; } = TimeSpan.FromSeconds(60);
    public string MandantId { get; set; }
    public string WorkplaceId { get; set; }
    public string ClientSystemId { get; set; }
    public int SendTimeoutSeconds { get; set; }
    public long MaxReceivedMessageSize { get; set; }
}

public class CertificateFile
{
    public string Path { get; set; }
    public string Password { get; set; }
    public string CertificateData { get; set; }
}

public class ConfigurationProvider
{
    public bool Enabled { get; init; }
    public TimeSpan ReloadInterval { get; init; } = TimeSpan.FromSeconds(60);
}
