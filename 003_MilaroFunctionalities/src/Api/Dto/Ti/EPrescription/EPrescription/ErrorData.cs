/*
 * Immutable error code and message pair embedded in each response record here.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record ErrorData(string ErrorCode, string Message);
