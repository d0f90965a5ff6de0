namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

/// <summary>
/// Connection settings to test: Certificate is the Base64 PEM text, protected by Password.
/// </summary>
public record TiConfiguration(Uri ConnectorUri, string Certificate, string Password, string TenantId, string ClientSystemId);
