/*
 * Immutable record holding one string, Data, compared by value.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;

public record DecryptMessageDto(string Data);
