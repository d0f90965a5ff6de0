using System.Net.Http;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public class HttpClientFactoryWithHandler : IHttpClientFactoryWithHandler
{
    public HttpClient CreateHttpClient(HttpClientHandler handler)
    {
        return new HttpClient(handler);
    }
}
