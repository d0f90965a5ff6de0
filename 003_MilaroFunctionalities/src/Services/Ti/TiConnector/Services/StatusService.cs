using System.Linq;
using System.Threading.Tasks;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

/// <summary>
/// The TI status is the connector's VPN status plus the first SMC-B card and the state of its PIN.
/// </summary>
public class StatusService : IStatusService
{
    private readonly IEventService _eventService;
    private readonly ICardService _cardService;

    public StatusService(IEventService eventService, ICardService cardService)
    {
        _eventService = eventService;
        _cardService = cardService;
    }

    public async Task<TiStatus> GetTiStatusAsync()
    {
        var status = new TiStatus
        {
            ConnectorStatus = await _eventService.GetResourceInfoAsync(),
            SmcbCardInformation = (await _eventService.GetCardsAsync(CardTypeEnum.SMCB)).FirstOrDefault()
        };

        if (status.SmcbCardInformation != null)
        {
            status.SmcbPinStatus = await _cardService.GetPinStatusAsync(status.SmcbCardInformation.CardHandle, CardPinTypeHelper.PIN_TYPE_SMC);
        }

        return status;
    }

    /// <summary>
    /// Throws NoSmcbCardFoundException when the connector reports no SMC-B card.
    /// </summary>
    public async Task VerifySmcbPinAsync()
    {
        var smcb = (await _eventService.GetCardsAsync(CardTypeEnum.SMCB)).FirstOrDefault() ?? throw new NoSmcbCardFoundException();
        await _cardService.VerifyPinAsync(smcb.CardHandle, CardPinTypeHelper.PIN_TYPE_SMC);
    }
}
