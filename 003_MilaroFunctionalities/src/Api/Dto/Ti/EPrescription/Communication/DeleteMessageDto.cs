/*
 * Positional records for deleting a message by Guid, reporting the boolean outcome, and querying
 * messages by filter or by from/to date strings.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Communication;

public record DeleteMessageDto(Guid Id);

public record DeleteMessageResponseDto(bool Result);

public record GetMessagesDto(string Filter);

public record GetMessagesForDateDto(string FromDate, string ToDate);
