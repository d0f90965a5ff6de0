using System;
using System.Linq;
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Mappers;
using Microsoft.Extensions.Logging;
using CertService = TiConnector.Communication.Conn.CertificateService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

public class CertificateService : ICertificateService
{
    private readonly ITiConnectorChannelFactory _tiConnectorChannelFactory;
    private readonly ITiContextProvider _contextProvider;
    private readonly ILogger<CertificateService> _logger;

    public CertificateService(
        ITiConnectorChannelFactory tiConnectorChannelFactory,
        ITiContextProvider contextProvider,
        ILogger<CertificateService> logger)
    {
        _tiConnectorChannelFactory = tiConnectorChannelFactory;
        _contextProvider = contextProvider;
        _logger = logger;
    }

    public async Task<CertificateExpirationResponse> GetCertificateExpirationAsync()
    {
        // A new channel is created on each call rather than kept in a field, so calls share no
        // connection state.
        var channel = await _tiConnectorChannelFactory.CreateCommunicationAsync<CertService.CertificateServicePortTypeChannel>();

        var request = new CertService.CheckCertificateExpirationRequest
        {
            CheckCertificateExpiration = new CertService.CheckCertificateExpiration
            {
                Context = await _contextProvider.GetContextAsync(null)
            }
        };

        var response = await channel.CheckCertificateExpirationAsync(request);

        // The log text is the result status on the first line, then one line per certificate entry
        // giving its CtID, card handle and subject common name.
        var logText = $"Status: {response.CheckCertificateExpirationResponse.Status.Result}\r\n" +
                  $"{string.Join("\r\n", response.CheckCertificateExpirationResponse.CertificateExpiration.Select(certExp => $"{certExp.CtID}: {certExp.CardHandle} {certExp.subject_commonName}"))}";
        _logger.LogTrace(logText);

        // The log text and the returned domain object both come from the same response object.
        return response.CheckCertificateExpirationResponse.ToDomain();
    }
}
