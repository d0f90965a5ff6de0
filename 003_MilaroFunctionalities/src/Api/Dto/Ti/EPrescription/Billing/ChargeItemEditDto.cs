/*
 * Immutable record grouping prescription id, access code and charge item strings.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ChargeItemEditDto(string PrescriptionId, string AccessCode, string ChargeItem);
