/*
 * Immutable record pairing a task id with a secret string.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ReceiptDto(string TaskId, string Secret);
