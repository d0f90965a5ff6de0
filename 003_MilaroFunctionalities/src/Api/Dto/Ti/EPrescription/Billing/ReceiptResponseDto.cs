/*
 * Positional record wrapping one FhirXml string with value-based equality and ToString.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

public record ReceiptResponseDto(string FhirXml);
