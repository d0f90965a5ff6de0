/*
 * Positional record exposing one init-only FhirXml string, compared by value.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ChargeItemGetResponseDto(string FhirXml);
