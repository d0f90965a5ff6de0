/*
 * Records for a batch signing request from one workplace and its reply, which carries a job number
 * and a list of per-document results.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;

public record SignNonQesDto(string WorkplaceId, SignNonQesDocumentRequestPayloadDto[] Payloads);

public record SignNonQesDocumentRequestPayloadDto(string Id, string RequestId, string ShortText, byte[] EncodedDocument);

public record SignNonQesResponseDto(string JobNumber, IList<SignNonQesDocumentResponsePayloadDto> Payloads);

/// <summary>
/// Each result repeats the RequestId of a request payload, and its concrete subtype holds either
/// the encoded document or an error text.
/// </summary>
public abstract record SignNonQesDocumentResponsePayloadDto
{
    public string RequestId { get; init; }
}

public record SignNonQesDocumentSuccessPayloadDto : SignNonQesDocumentResponsePayloadDto
{
    public byte[] EncodedDocument { get; init; }
}

public record SignNonQesDocumentErrorPayloadDto : SignNonQesDocumentResponsePayloadDto
{
    public string Error { get; init; }
}
