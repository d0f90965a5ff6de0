namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

/// <summary>
/// Object for signed document.
/// </summary>
public record SignDocumentErrorPayloadDto : SignDocumentResponsePayloadDto
{
    /// <summary>
    /// Error message of the document signing.
    /// </summary>
    public string Error { get; init; }
}
