/*
 * Immutable record holding one string, FhirXml, with value-based equality.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ChargeItemAddResponseDto(string FhirXml);
