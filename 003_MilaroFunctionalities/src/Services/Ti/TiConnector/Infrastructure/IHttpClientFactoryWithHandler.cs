/*
 * Creates an HttpClient around a handler that the caller supplies.
 */
using System.Net.Http;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public interface IHttpClientFactoryWithHandler
{
    public HttpClient CreateHttpClient(HttpClientHandler handler);
}
