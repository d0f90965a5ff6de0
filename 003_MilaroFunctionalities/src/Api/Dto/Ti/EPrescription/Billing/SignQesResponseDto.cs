namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

/// <summary>
/// Response object after signing.
/// </summary>
public record SignQesResponseDto
{
    /// <summary>
    /// Payloads can mix success and error entries; tell them apart by subtype and pair each with
    /// its request by RequestId.
    /// </summary>
    public SignQesResponseDto(string JobNumber, IList<SignDocumentResponsePayloadDto> Payloads)
    {
        this.JobNumber = JobNumber;
        this.Payloads = Payloads;
    }

    /// <summary>
    /// Unique ID of the signing job.
    /// </summary>
    public string JobNumber { get; init; }
    /// <summary>
    /// List of signed documents.
    /// </summary>
    public IList<SignDocumentResponsePayloadDto> Payloads { get; init; }

    public void Deconstruct(out string JobNumber, out IList<SignDocumentResponsePayloadDto> Payloads)
    {
        JobNumber = this.JobNumber;
        Payloads = this.Payloads;
    }
}
