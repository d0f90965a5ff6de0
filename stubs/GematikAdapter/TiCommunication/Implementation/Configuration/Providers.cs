// Stand-in for the outside TI adapter library GematikAdapter (not the real library): where the
// connector configuration comes from - the one set through ITelematikService.SetConfigurationAsync
// (the "telematik configuration service") or the local TiConnectorOptions.
using System.Net;
using GematikAdapter.Core.Exceptions;
using GematikAdapter.TiCommunication.Implementation.Configuration.Models;
using GematikAdapter.TiCommunication.Requests;
using Microsoft.Extensions.Options;

namespace GematikAdapter.TiCommunication.Implementation.Configuration;

public interface ITiConnectorConfigurationProvider
{
    Task<TiConnectorConfiguration> GetConfiguration();
}

public interface ITelematikConfigurationProvider
{
    Task<TiConnectorConfiguration> GetConfigurationAsync();
}

public interface ITelematikConfigurationMapper
{
    TiConnectorConfiguration MapLocalConfiguration();
}

/// <summary>
/// Keeps the configuration last set through ITelematikService. It is one object, filled in place on
/// every set, so a cached reference to it sees later sets.
/// </summary>
internal class TelematikConfigurationProvider : ITelematikConfigurationProvider
{
    private TiConnectorConfiguration _configuration;

    public Task<TiConnectorConfiguration> GetConfigurationAsync()
    {
        if (_configuration == null)
        {
            throw new HttpBaseException(HttpStatusCode.NotFound, "No telematik configuration has been set yet");
        }

        return Task.FromResult(_configuration);
    }

    public void Set(TelematikConfigurationRequest request)
    {
        var configuration = _configuration ?? new TiConnectorConfiguration();
        configuration.ServiceUri = request.ServiceUri;
        configuration.MandantId = request.MandantId;
        configuration.ClientSystemId = request.ClientSystemId;
        configuration.WorkplaceId = request.WorkplaceId;
        configuration.UserId = request.UserId;
        configuration.CertificateFile = request.CertificateFile;
        configuration.CertificatePassword = request.CertificatePassword;
        _configuration = configuration;
    }
}

internal class TelematikConfigurationMapper(IOptions<TiConnectorOptions> options) : ITelematikConfigurationMapper
{
    public TiConnectorConfiguration MapLocalConfiguration()
    {
        var local = options.Value;
        return new TiConnectorConfiguration
        {
            ServiceUri = local.ServiceUri,
            MandantId = local.MandantId,
            ClientSystemId = local.ClientSystemId,
            WorkplaceId = local.WorkplaceId,
            CertificateFile = local.CertificateFile?.Path,
            CertificatePassword = local.CertificateFile?.Password
        };
    }
}
