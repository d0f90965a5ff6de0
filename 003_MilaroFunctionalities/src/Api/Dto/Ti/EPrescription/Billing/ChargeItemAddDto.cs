/*
 * Immutable record bundling a task id, secret and charge item string.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ChargeItemAddDto(string TaskId, string Secret, string ChargeItem);
