/*
 * Message operations: fetch by filter, fetch unread only, fetch for a date, send and delete. The
 * three fetch methods return sequences of MessagesResponseDto, while send returns a single one.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Communication;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;

public interface ICommunicationService
{
    IRouteDescription Describe(SimpleRouteDescription description);

    Task<IEnumerable<MessagesResponseDto>> GetMessagesAsync(GetMessagesDto requestDto);

    /// <summary>
    /// Takes no request DTO, unlike the other fetch methods.
    /// </summary>
    Task<IEnumerable<MessagesResponseDto>> GetUnreadMessagesAsync();

    Task<IEnumerable<MessagesResponseDto>> GetMessagesForDateAsync(GetMessagesForDateDto requestDto);

    Task<MessagesResponseDto> SendMessageAsync(SendMessageDto requestDto);

    Task<DeleteMessageResponseDto> DeleteMessageAsync(DeleteMessageDto requestDto);
}
