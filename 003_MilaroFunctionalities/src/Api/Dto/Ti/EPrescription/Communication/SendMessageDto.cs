/*
 * Positional record holding one FhirXml string; its property is init-only.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Communication;

public record SendMessageDto(string FhirXml);
