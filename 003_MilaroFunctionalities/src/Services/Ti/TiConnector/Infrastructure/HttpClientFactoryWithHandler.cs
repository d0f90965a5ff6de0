/*
 * Builds HttpClients around a given handler, and builds a mutual-TLS handler that sends a client
 * certificate and leaves the server-certificate check to an X509CertificateValidator.
 */
using System.IdentityModel.Selectors;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public class HttpClientFactoryWithHandler : IHttpClientFactoryWithHandler
{
    public HttpClient CreateHttpClient(HttpClientHandler handler)
    {
        return new HttpClient(handler);
    }

    /// <summary>
    /// Mutual TLS: the handler presents the client certificate and checks the server's certificate
    /// with the validator.
    /// </summary>
    public static HttpClientHandler MutualTlsHandler(X509Certificate2 clientCertificate, X509CertificateValidator validator)
    {
        var httpClientHandler = new HttpClientHandler();
        // Only the validator decides here: if it returns, true accepts the certificate, and if it
        // throws, the request fails.
        httpClientHandler.ServerCertificateCustomValidationCallback = (_, certificate, _, _) =>
        {
            validator.Validate(certificate);
            return true;
        };
        httpClientHandler.ClientCertificates.Add(clientCertificate);
        return httpClientHandler;
    }
}
