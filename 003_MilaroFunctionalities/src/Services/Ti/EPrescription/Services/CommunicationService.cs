/*
 * Forwards message requests to IMessagesService and wraps what it returns in response DTOs. The
 * class keeps no state beyond its injected dependencies. The read methods pass the caller's filter
 * or date range straight through. Sending wraps the caller's FHIR XML in a SendMessageRequest, and
 * deleting passes only the message id. Describe answers route-description requests by naming one
 * device, the device id from the authentication configuration.
 */
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Communication;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.EPrescription.Services;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Services;

public class CommunicationService(
    MilaRoClientConfig dhcConfig,
    IMessagesService messagesService,
    ILogger<CommunicationService> logger) : ICommunicationService
{
    private readonly MilaRoClientConfig _dhcConfig = dhcConfig;
    private readonly IMessagesService _messagesService = messagesService;
    private readonly ILogger<CommunicationService> _logger = logger;

    /// <summary>
    /// The returned description always lists exactly one device, the DeviceId from the
    /// authentication configuration. Changing that configuration changes which device every route
    /// reports.
    /// </summary>
    public IRouteDescription Describe(SimpleRouteDescription description)
    {
        _logger.LogInformation($"Received a request to describe route {description.Key}");
        var devices = new List<DeviceName>
        {
            new(_dhcConfig.AuthenticationConfiguration.DeviceId)
        };
        return new DeviceNamesRouteDescription(description, devices);
    }

    public async Task<IEnumerable<MessagesResponseDto>> GetMessagesAsync(GetMessagesDto requestDto)
    {
        var messages = await _messagesService.GetMessagesAsync(requestDto.Filter);

        // The raw result is converted with Map into MessagesResponseDto values. The same
        // conversion is used by all three read methods, so a change to the DTO affects them
        // together.
        return messages.Map(e => new MessagesResponseDto(e));
    }

    public async Task<IEnumerable<MessagesResponseDto>> GetUnreadMessagesAsync()
    {
        var messages = await _messagesService.GetUnreadMessagesAsync();

        return messages.Map(e => new MessagesResponseDto(e));
    }

    public async Task<IEnumerable<MessagesResponseDto>> GetMessagesForDateAsync(GetMessagesForDateDto requestDto)
    {
        var messages = await _messagesService.GetMessagesForDateAsync(requestDto.FromDate, requestDto.ToDate);

        return messages.Map(e => new MessagesResponseDto(e));
    }

    /// <summary>
    /// Only the FHIR XML from the DTO reaches the messages service. The single message it returns
    /// is wrapped the same way as the read results.
    /// </summary>
    public async Task<MessagesResponseDto> SendMessageAsync(SendMessageDto requestDto)
    {
        var request = new SendMessageRequest(requestDto.FhirXml);
        var response = await _messagesService.SendMessageAsync(request);

        return new MessagesResponseDto(response);
    }

    /// <summary>
    /// Only the id is forwarded, and the service's delete result is wrapped unchanged.
    /// </summary>
    public async Task<DeleteMessageResponseDto> DeleteMessageAsync(DeleteMessageDto requestDto)
    {
        var response = await _messagesService.DeleteMessageAsync(requestDto.Id);

        return new DeleteMessageResponseDto(response);
    }
}
