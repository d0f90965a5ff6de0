/*
 * Fetches the connector's service directory over HTTP and deserializes the XML body into
 * ConnectorServices. Each call rereads ServiceUri from the configuration provider.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using TiConnector.Communication.Conn.EventService.ConnectorServices;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

/// <summary>
/// Reads the connector's service directory from the configured service URI.
/// </summary>
public class TiConnectorServiceDirectoryHttpClient
{
    private readonly HttpClient _httpClient;
    private readonly ITiConnectorConfigurationProvider _configurationProvider;

    public TiConnectorServiceDirectoryHttpClient(HttpClient httpClient, ITiConnectorConfigurationProvider configurationProvider)
    {
        _httpClient = httpClient;
        _configurationProvider = configurationProvider;
    }

    public async Task<ConnectorServices> GetConnectorServices()
    {
        var configuration = await _configurationProvider.GetConfigurationAsync();

        using var response = await _httpClient.GetAsync(configuration.ServiceUri);
        // A non-success status throws HttpRequestException before the body is read.
        response.EnsureSuccessStatusCode();
        await using var stream = await response.Content.ReadAsStreamAsync();

        // The stream and response are disposed only after deserialization finishes.
        return stream.DeserializeXml<ConnectorServices>();
    }
}
