// Stand-in for the outside TI adapter library GematikAdapter (not the real library): reads the
// Telematik-ID from the certificate of the current connector configuration and stores the
// configuration set by the caller.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using GematikAdapter.Core.Exceptions;
using GematikAdapter.TiCommunication.Implementation.Configuration;
using GematikAdapter.TiCommunication.Implementation.Connector;
using GematikAdapter.TiCommunication.Requests;

namespace GematikAdapter.EPrescription.Services;

internal class TelematikService(
    ITiConnectorConfigurationProvider configurationProvider,
    TelematikConfigurationProvider telematikConfigurationProvider) : ITelematikService
{
    public async Task<string> GetTelematikIdAsync()
    {
        var configuration = await configurationProvider.GetConfiguration();
        if (string.IsNullOrEmpty(configuration.CertificateFile))
            throw new HttpBaseException(HttpStatusCode.NotFound, "No certificate is configured to read the Telematik-ID from");

        var (client, _) = PemCertificateService.Parse(File.ReadAllText(configuration.CertificateFile), configuration.CertificatePassword);
        return client.GetNameInfo(X509NameType.SimpleName, false);
    }

    public Task SetConfigurationAsync(TelematikConfigurationRequest request)
    {
        telematikConfigurationProvider.Set(request);
        return Task.CompletedTask;
    }
}
