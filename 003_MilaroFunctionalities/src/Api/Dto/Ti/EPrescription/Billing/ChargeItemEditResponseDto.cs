/*
 * Single-string record; two instances are equal when their FhirXml values match.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ChargeItemEditResponseDto(string FhirXml);
