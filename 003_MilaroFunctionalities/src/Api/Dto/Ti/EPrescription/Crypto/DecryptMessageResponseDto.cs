/*
 * Carries decrypted message content back as a single string.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;

public record DecryptMessageResponseDto(string Data);
