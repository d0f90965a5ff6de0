namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

/// <summary>
/// Object for signed document.
/// </summary>
public abstract record SignDocumentResponsePayloadDto
{
    /// <summary>
    /// Request ID of the document.
    /// </summary>
    public string RequestId { get; init; }
}
