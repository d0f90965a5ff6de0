/*
 * Immutable record carrying one FhirXml string, compared by value.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Communication;

public record MessagesResponseDto(string FhirXml);
