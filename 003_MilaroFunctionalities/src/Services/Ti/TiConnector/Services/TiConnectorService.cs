/*
 * Gathers the TI connector operations behind one service: reporting TI status, testing a connector
 * configuration, verifying, unblocking and changing card PINs, listing devices, forwarding VSD
 * data and testing workstation mappings. Status is reduced from the VPN state and the SMC-B PIN
 * state to a health value, a text and an optional client action. The status, event and workstation
 * results go to backend sink endpoints under the log API base URL, authenticated with the current
 * bearer token. Error handling differs per method: some log and swallow, GetTiStatusAsync logs and
 * rethrows, and several let exceptions propagate.
 */
using System.Net.Http.Json;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.TiConnector;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Mappers;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

internal class TiConnectorService : ITiConnectorService
{
    private readonly ILogger<TiConnectorService> _logger;
    private readonly MilaRoClientConfig _dhcConfig;
    private readonly IStatusService _statusService;
    private readonly ICardService _cardService;
    private readonly ITiConfigurationService _configService;
    /// <summary>
    /// Shared by all three backend posts; each post first overwrites the default Authorization
    /// header with _dhcConfig.CurrentToken, so a refreshed token is used on the next post.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly ITiDeviceInformationService _tiDeviceInformationService;
    private readonly IVsdService _vsdService;
    private readonly IEventService _eventService;
    private readonly ITiContextProvider _contextProvider;

    public TiConnectorService(
        ILogger<TiConnectorService> logger,
        MilaRoClientConfig dhcConfig,
        IStatusService statusService,
        ICardService cardService,
        ITiConfigurationService configService,
        ITiDeviceInformationService tiDeviceInformationService,
        HttpClient httpClient,
        IVsdService vsdService,
        IEventService eventService,
        ITiContextProvider contextProvider)
    {
        _logger = logger;
        _dhcConfig = dhcConfig;
        _statusService = statusService;
        _cardService = cardService;
        _configService = configService;
        _httpClient = httpClient;
        _vsdService = vsdService;
        _tiDeviceInformationService = tiDeviceInformationService;
        _eventService = eventService;
        _contextProvider = contextProvider;
    }

    /// <summary>
    /// The returned route description names a single device, the DeviceId from the authentication
    /// configuration.
    /// </summary>
    public IRouteDescription Describe(SimpleRouteDescription description)
    {
        _logger.LogInformation($"Received a request to describe route {description.Key}");
        var routeIds = new List<DeviceName> { new(_dhcConfig.AuthenticationConfiguration.DeviceId) };
        return new DeviceNamesRouteDescription(description, routeIds);
    }

    public async Task HandleConnectorEventAsync(string eventData)
    {
        // The event payload is sent as a raw string body, not serialized as JSON; a non-success
        // response is only logged, while transport exceptions propagate to the caller.
        var url = TiHelper.GetBaseUri(_dhcConfig.G3BackendLogConfig.G3BackendLogApiUrl) + "/api/ti/eventSink";
        _httpClient.DefaultRequestHeaders.Authorization =
            new("Bearer", _dhcConfig.CurrentToken);
        var content = new StringContent(eventData);
        var response = await _httpClient.PostAsync(url, content);
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogError($"Failed to post status to backend");
        }
    }

    /// <summary>
    /// Computes the same status as GetTiStatusAsync but pushes it to the backend; every exception,
    /// including one from the post, is logged and swallowed, which keeps the PIN unblock and change
    /// calls from failing because of status reporting.
    /// </summary>
    public async Task GetAndSendTiStatusAsync()
    {
        try
        {
            var domainStatus = await _statusService.GetTiStatusAsync();
            // DetermineTiStatus runs first, so an unknown VPN state throws here before any
            // description is built.
            var status = DetermineTiStatus(domainStatus);
            var description = DetermineTiStatusDescription(domainStatus);
            var tiStatus = new TiStatusDto { Description = description, Status = status,
                Properties = this.ProvideProperties(domainStatus)
            };
            await PostStatusAsync(tiStatus);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to determine TI status and post to the backend.");
        }
    }

    /// <summary>
    /// Callers get the exception after it is logged, unlike GetAndSendTiStatusAsync.
    /// </summary>
    public async Task<TiStatusDto> GetTiStatusAsync()
    {
        try
        {
            var domainStatus = await _statusService.GetTiStatusAsync();
            var status = DetermineTiStatus(domainStatus);
            var description = DetermineTiStatusDescription(domainStatus);
            return new TiStatusDto
            {
                Description = description,
                Status = status,
                Properties = this.ProvideProperties(domainStatus)
            };
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to determine TI status and return to the client.");
            throw;
        }
    }

    /// <summary>
    /// Returns a client action only when the VPN is online, the SMC-B PIN is Verifiable and a card
    /// handle is known, e.g. action=/card/verifyPin, cardHandle=&lt;handle&gt;, pinType=SMC; in
    /// every other case the list is empty.
    /// </summary>
    private IList<KeyValuePair<string, string>> ProvideProperties(TiStatus tiStatus)
    {
        var properties = new List<KeyValuePair<string, string>>();
        if (tiStatus.ConnectorStatus.VpnStatus == ConnectionStatus.Online)
        {
            if (tiStatus.SmcbPinStatus?.Status == PinStatusEnum.Verifiable)
            {
                if (tiStatus.SmcbCardInformation?.CardHandle != null)
                {
                    properties.Add(new KeyValuePair<string, string>("action", "/card/verifyPin"));
                    properties.Add(new KeyValuePair<string, string>("cardHandle", tiStatus.SmcbCardInformation?.CardHandle!));
                    properties.Add(new KeyValuePair<string, string>("pinType", CardPinTypeHelper.PIN_TYPE_SMC));    
                }
            }
        }
        return properties;
    }

    public async Task<TiTestConnectionResponseDto> TestConnectionAsync(TiTestConnectionDto config)
    {
        try
        {
            // A malformed URL makes the Uri constructor throw, which the catch turns into Success
            // = false.
            var tiConfiguration = new TiConfiguration(new Uri(config.Url), config.Certificate,
                config.Password, config.TiTenantId, config.ClientSystemId);
            var success = await _configService.TestConfiguration(tiConfiguration);
            return new TiTestConnectionResponseDto { Success = success };
        }
        catch (Exception e)
        {
            var resp = new TiTestConnectionResponseDto { Success = false };
            _logger.LogError(e, "Failed to test connection");
            return resp;
        }
    }

    public async Task<TiVerifyPinResponseDto> VerifyPinAsync(TiVerifyPinDto verifyPin)
    {
        try
        {
            // Any failure yields Success = false with the requested handle and PIN type echoed
            // back, so the caller can tell which card failed.
            var success = await _cardService.VerifyPinAsync(verifyPin.CardHandle, verifyPin.PinType);
            return new TiVerifyPinResponseDto { CardHandle = verifyPin.CardHandle, PinType = verifyPin.PinType, Success = success };
        }
        catch (Exception e)
        {
            var resp = new TiVerifyPinResponseDto { CardHandle = verifyPin.CardHandle,
                PinType = verifyPin.PinType, Success = false };
            _logger.LogError(e, $"Failed to verify PIN for card handle {verifyPin.CardHandle} and PIN type {verifyPin.PinType}");
            return resp;
        }
    }

    public async Task<Api.Dto.Ti.TiDevicesInformation.TiDevicesInformationResponseDto> GetTiDevicesInformationAsync()
    {
        // No try/catch: exceptions from the device lookup reach the caller.
        var domainInfos = await _tiDeviceInformationService.GetTiDevicesInformationAsync();
        return CardTerminalsInformationMapper.ToDto(domainInfos);
    }

    public async Task<TiCardPinUnBlockResponseDto> UnBlockCardPinAsync(TiCardPinUnBlockDto unBlockPinDto)
    {
        // The status is re-sent after the PIN operation so the backend sees the new PIN state;
        // that call swallows its own errors, so the returned result does not depend on it, but if
        // the card operation throws no status is sent.
        var response = await _cardService.UnblockCardPinAndSetNewPinAsync(unBlockPinDto.CardHandle, unBlockPinDto.PinType);
        await this.GetAndSendTiStatusAsync();
        return CardMapper.ToDto(response);
    }

    public async Task<TiChangeCardPinResponseDto> ChangeCardPinAsync(TiChangeCardPinDto changeCardPinDto)
    {
        // Same order as the unblock: change first, then report the updated status.
        var response = await _cardService.ChangeCardPinAsync(changeCardPinDto.CardHandle, changeCardPinDto.PinType);
        await this.GetAndSendTiStatusAsync();
        return CardMapper.ToDto(response);
    }

    public async Task ReadVsdAndSendToBEAsync()
    {
        try
        {
            // The read must finish before the send; a failure in either step is logged and not
            // rethrown.
            var vsdInformation = await this._vsdService.ReadVsdAsync();
            await this._vsdService.SendVSDInformationToBEAsync(vsdInformation);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to read vsd information and send to BE");
        }
    }

    public async Task<TiTestWorkstationResponseDto> TestAndSendWorkstationMappingAsync(TiTestWorkstationDto workstation)
    {
        // Starts as a failed result with no terminals, so if the test throws, the backend still
        // receives the mapping with Status = false.
        var response = new TiTestWorkstationResponseDto()
        {
            TenantId = workstation.TenantId,
            WorkstationId = workstation.WorkstationId,
            TiWorkstationId = workstation.TiWorkstationId,
            Status = false,
            CardTerminals = new List<TiTestWorkstationResponseDto.CardTerminal>(),
        };

        try
        {
            var context = await _contextProvider.GetContextAsync();
            // The workplace in the TI context is set to the connector-side workstation name, so
            // the terminal query below tests exactly that mapping.
            context.WorkplaceId = workstation.TiWorkstationNameConnector;
            var terminals = await _eventService.GetCardTerminalsAsync(context);
            AddCardTerminals(terminals, response);

            // Reached only when the terminal query succeeded; an empty terminal list still counts
            // as success.
            response.Status = true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to test workstation mapping");
        }

        // Posted whether the test passed or failed; this call is outside the try, so HTTP
        // exceptions here propagate.
        await PostWorkstationMappingToWsAsync(response);
        return response;
    }

    /// <summary>
    /// Each terminal becomes one entry whose Local flag is the device's Connected value.
    /// </summary>
    private static void AddCardTerminals(IList<TiDeviceInformation> terminals, TiTestWorkstationResponseDto response)
    {
        foreach (var deviceInformation in terminals)
        {
            response.CardTerminals.Add(new TiTestWorkstationResponseDto.CardTerminal
            {
                IdConnector = deviceInformation.Id,
                Local = deviceInformation.Connected,
            });
        }
    }

    /// <summary>
    /// Example: Online with no SMC-B PIN status gives "No SMC-B available"; Online with EmptyPin
    /// has no branch here and falls to "Unknown status", although DetermineTiStatus reports it as
    /// Degraded.
    /// </summary>
    private static string DetermineTiStatusDescription(TiStatus tiStatus)
    {
        return tiStatus.ConnectorStatus.VpnStatus switch
        {
            ConnectionStatus.Online => tiStatus.SmcbPinStatus?.Status switch
            {
                PinStatusEnum.Verified => "Ready",
                PinStatusEnum.TransportPin => "Transport PIN for SMC-B card needs to be changed",
                PinStatusEnum.Blocked => "SMC-B PIN blocked",
                PinStatusEnum.Verifiable => "SMC-B PIN needs to be verified",
                _ => tiStatus.SmcbPinStatus == null ? "No SMC-B available" : "Unknown status"
            },
            ConnectionStatus.Offline => "TI VPN not connected",
            _ => "Unknown status"
        };
    }

    /// <summary>
    /// Healthy only for Online with a Verified PIN; any other PIN state, including none, is
    /// Degraded; Offline is Unhealthy, and any other VPN value throws.
    /// </summary>
    private static TiStatusEnumDto DetermineTiStatus(TiStatus tiStatus)
    {
        return tiStatus.ConnectorStatus.VpnStatus switch
        {
            ConnectionStatus.Online => tiStatus.SmcbPinStatus?.Status switch
            {
                PinStatusEnum.Verified => TiStatusEnumDto.Healthy,
                PinStatusEnum.TransportPin => TiStatusEnumDto.Degraded,
                PinStatusEnum.EmptyPin => TiStatusEnumDto.Degraded,
                PinStatusEnum.Blocked => TiStatusEnumDto.Degraded,
                PinStatusEnum.Verifiable => TiStatusEnumDto.Degraded,
                _ => TiStatusEnumDto.Degraded
            },
            ConnectionStatus.Offline => TiStatusEnumDto.Unhealthy,
            _ => throw new ArgumentOutOfRangeException(nameof(tiStatus), "Unknown value for ConnectorStatus.VpnStatus")
        };
    }

    private async Task PostStatusAsync(TiStatusDto status)
    {
        var url = TiHelper.GetBaseUri(_dhcConfig.G3BackendLogConfig.G3BackendLogApiUrl) + "/api/ti/statusSink";
        _httpClient.DefaultRequestHeaders.Authorization =
            new("Bearer", _dhcConfig.CurrentToken);
        // Unlike the event post, the status DTO is serialized as JSON; a failed response is
        // logged, not thrown.
        var response = await _httpClient.PostAsJsonAsync(url, status);
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogError($"Failed to post status to backend");
        }
    }

    private async Task PostWorkstationMappingToWsAsync(TiTestWorkstationResponseDto tiWorkstation)
    {
        // Same authentication and error handling as PostStatusAsync, sent to the workstation sink.
        var url = TiHelper.GetBaseUri(_dhcConfig.G3BackendLogConfig.G3BackendLogApiUrl) + "/api/ti/workstationSink";
        _httpClient.DefaultRequestHeaders.Authorization =
            new("Bearer", _dhcConfig.CurrentToken);
        var response = await _httpClient.PostAsJsonAsync(url, tiWorkstation);
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogError($"Failed to post workstation mapping to backend");
        }
    }
}
