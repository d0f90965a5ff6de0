namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

/// <summary>
/// Request object for signing with a QES.
/// </summary>
public record SignQesDto
{
    /// <summary>
    /// Stores the array reference as given, with no copy or check; each payload carries its own
    /// RequestId for matching responses.
    /// </summary>
    public SignQesDto(string WorkplaceId, SignDocumentRequestPayloadDto[] Payloads)
    {
        this.WorkplaceId = WorkplaceId;
        this.Payloads = Payloads;
    }

    /// <summary>
    /// Workplace ID of the signing workplace.
    /// </summary>
    public string WorkplaceId { get; init; }
    /// <summary>
    /// Prescriptions that should be signed.
    /// </summary>
    public SignDocumentRequestPayloadDto[] Payloads { get; init; }

    /// <summary>
    /// Outputs come in constructor order, so tuple-style deconstruction mirrors construction.
    /// </summary>
    public void Deconstruct(out string WorkplaceId, out SignDocumentRequestPayloadDto[] Payloads)
    {
        WorkplaceId = this.WorkplaceId;
        Payloads = this.Payloads;
    }
}
