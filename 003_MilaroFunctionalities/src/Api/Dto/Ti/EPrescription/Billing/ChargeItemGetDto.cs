/*
 * Immutable record pairing a prescription id with its access code string.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ChargeItemGetDto(string PrescriptionId, string AccessCode);
