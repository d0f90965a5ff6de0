namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

/// <summary>
/// Object for signed document.
/// </summary>
public record SignDocumentSuccessPayloadDto : SignDocumentResponsePayloadDto
{
    /// <summary>
    /// Signed document in binary encoding.
    /// </summary>
    public byte[] EncodedDocument { get; init; }
}
