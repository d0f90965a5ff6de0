/*
 * Sends PIN status, verify, unblock and change requests to the connector's card service and turns
 * the replies into domain results. Every call that reaches the connector opens its own channel
 * from the factory, then gets a context from the context provider for a user id, sends card handle
 * and PIN type, logs the reply, and maps it through CardMapper. GetUserId picks that user id from
 * the PIN type, so the QES type gets a context for "0" and every other type a context for null.
 * Unblocking first calls GetPinStatusAsync through IsPinBlocked and only sends the unblock request
 * when that status is Blocked.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Exceptions;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Mappers;
using Microsoft.Extensions.Logging;
using TiConnector.Communication.CardService;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

public class CardService : ICardService
{
    private readonly ITiConnectorChannelFactory _tiConnectorChannelFactory;
    private readonly ITiContextProvider _contextProvider;
    private readonly ILogger<CardService> _logger;

    public CardService(ITiConnectorChannelFactory tiConnectorChannelFactory, ITiContextProvider contextProvider, ILogger<CardService> logger)
    {
        _tiConnectorChannelFactory = tiConnectorChannelFactory;
        _contextProvider = contextProvider;
        _logger = logger;
    }

    /// <summary>
    /// The optional userId is handed to the context provider unchanged, so callers pick the context
    /// themselves here, unlike the other public methods, which derive it with GetUserId.
    /// </summary>
    public async Task<PinStatus> GetPinStatusAsync(string cardHandle, string pinType, string userId = null)
    {
        var channel = await _tiConnectorChannelFactory.CreateCommunicationAsync<CardServicePortTypeChannel>();
        var context = await _contextProvider.GetContextAsync(userId);
        var response = await channel.GetPinStatusAsync(new GetPinStatusRequest
        {
            GetPinStatus = new GetPinStatus
            {
                Context = context,
                CardHandle = cardHandle,
                PinTyp = pinType
            }
        });
        // The log text reads the reply's Status and PIN fields before any mapping, so the trace
        // shows the connector's raw values.
        var logText = $"Status: {response.GetPinStatusResponse.Status.Result}\r\n" +
                      $"PIN status specified {response.GetPinStatusResponse.PinStatusSpecified}\r\n" +
                      $"PIN Status: {response.GetPinStatusResponse.PinStatus}\r\n" +
                      $"Left tries: {response.GetPinStatusResponse.LeftTries}";
        _logger.LogTrace(logText);

        // On a failed parse TryParse leaves leftTries at 0, so a value such as "" or null yields
        // LeftTries 0 plus a debug entry rather than an exception; a real "0" and an unreadable
        // value look the same to callers.
        if (!int.TryParse(response.GetPinStatusResponse.LeftTries, out var leftTries))
        {
            _logger.LogDebug("Unable to parse '" + response.GetPinStatusResponse.LeftTries + "' to int");
        }

        return new PinStatus
        {
            LeftTries = leftTries,
            Status = CardMapper.ToPinStatus(response.GetPinStatusResponse.PinStatus)
        };
    }

    /// <summary>
    /// Returns true only when both the overall Status.Result and the PinResult are OK; any other
    /// pair, such as Status OK with a wrong PIN, gives false instead of throwing.
    /// </summary>
    public async Task<bool> VerifyPinAsync(string cardHandle, string pinType)
    {
        var channel = await _tiConnectorChannelFactory.CreateCommunicationAsync<CardServicePortTypeChannel>();
        var userId = GetUserId(pinType);

        var response = await channel.VerifyPinAsync(new VerifyPinRequest
        {
            VerifyPin = new VerifyPin
            {
                Context = await _contextProvider.GetContextAsync(userId),
                CardHandle = cardHandle,
                PinTyp = pinType,
            }
        });

        var logText = $"Status: {response.VerifyPinResponse1.Status.Result}\r\n" +
                         $"PIN status specified {response.VerifyPinResponse1.PinResult}\r\n" +
                         $"Left tries: {response.VerifyPinResponse1.LeftTries}";
        _logger.LogTrace(logText);

        return response.VerifyPinResponse1.Status.Result == ResultEnum.OK && response.VerifyPinResponse1.PinResult == PinResultEnum.OK;
    }

    /// <summary>
    /// Only the QES PIN type maps to the fixed user id "0"; every other value, including null, maps
    /// to null.
    /// </summary>
    private string GetUserId(string pinType)
    {
        return pinType == CardPinTypeHelper.PIN_TYPE_QES ? "0" : null;
    }

    /// <summary>
    /// A PIN whose status is anything but Blocked returns IsNotBlocked with LeftTries -1 and sends
    /// no unblock request. Otherwise one status round trip and one unblock round trip are made.
    /// </summary>
    public async Task<TiCardPinUnBlockResponse> UnblockCardPinAndSetNewPinAsync(string cardHandle, string pinType)
    {
        var userId = GetUserId(pinType);
        // The same derived userId is used for the status check and for the unblock context, so
        // both requests run under the same context.
        if (!await IsPinBlocked(cardHandle, pinType, userId))
        {
            _logger.LogInformation("PIN is not blocked for CardHandle: " + cardHandle + ", PinType: " + pinType);
            return new TiCardPinUnBlockResponse
            {
                UnblockPinResult = TiCardPinUnBlockResultEnum.IsNotBlocked,
                LeftTries = -1
            };
        }
        else
        {
            var channel = await _tiConnectorChannelFactory.CreateCommunicationAsync<CardServicePortTypeChannel>();
            var context = await _contextProvider.GetContextAsync(userId);
            
            var request = new UnblockPinRequest
            {
                UnblockPin = new UnblockPin
                {
                    Context = context,
                    CardHandle = cardHandle,
                    PinTyp = pinType,
                    SetNewPin = true
                }
            };
            
            var response = await channel.UnblockPinAsync(request);
        
            _logger.LogInformation(
                "UnblockPinAsync successful for CardHandle: " + cardHandle + ", PinType: " + pinType);
            
            return CardMapper.ToDomainResponse(response.UnblockPinResponse1);
        }
    }
    
    public async Task<TiChangeCardPinResponse> ChangeCardPinAsync(string cardHandle, string pinType)
    {
        var channel = await _tiConnectorChannelFactory.CreateCommunicationAsync<CardServicePortTypeChannel>();
        var userId = GetUserId(pinType);
        var context = await _contextProvider.GetContextAsync(userId);

        // The request carries only context, card handle and PIN type; no PIN values are passed
        // from here.
        var request = new ChangePinRequest
        {
            ChangePin = new ChangePin
            {
                Context = context,
                CardHandle = cardHandle,
                PinTyp = pinType
            }
        };
            
        var response = await channel.ChangePinAsync(request);
        
        _logger.LogInformation(
            "ChangeCardPinAsync successful for CardHandle: " + cardHandle + ", PinType: " + pinType);
        
        return CardMapper.ToDomain(response.ChangePinResponse1);
    }
    
    /// <summary>
    /// True only for Domain.PinStatusEnum.Blocked. It goes through the full GetPinStatusAsync path,
    /// including its trace logging and LeftTries parsing.
    /// </summary>
    private async Task<bool> IsPinBlocked(string cardHandle, string pinType, string userId = null)
    {
        var status = await GetPinStatusAsync(cardHandle, pinType, userId);
        return status.Status == Domain.PinStatusEnum.Blocked;
    }
}
