// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the requests
// handed to IWorkflowFactory.ExecuteAsync and IMessagesService.
namespace GematikAdapter.EPrescription.Models;

/// <summary>Accepts a task; the access code comes from the e-prescription token.</summary>
public record AcceptRequest(string PrescriptionId, string AccessCode);

public record RejectRequest(string PrescriptionId, string Secret);

public record AbortRequest(string PrescriptionId, string Secret);

/// <summary>Completes a task; a non-empty TelematikId is written into the receipt as its author.</summary>
public record CloseRequest(string TelematikId, string PrescriptionId, string Secret, string DispenseData);

public record FetchTokensRequest(string VerificationProof, string Kvnr);

public record ReceiptRequest(string TaskId, string Secret);

public record ChargeItemAddRequest(string TaskId, string Secret, string ChargeItem);

public record ChargeItemEditRequest(string PrescriptionId, string AccessCode, string ChargeItem);

public record ChargeItemGetRequest(string PrescriptionId, string AccessCode);

/// <summary>Data is the base64 of a CMS enveloped-data message (PKCS#7) for the card's certificate.</summary>
public record DecryptRequest(string Data);

public record SendMessageRequest(string FhirXml);

public record SignDocumentRequestPayload(string Id, string RequestId, string ShortText, byte[] EncodedDocument);

public record SignQesRequest(string WorkplaceId, IEnumerable<SignDocumentRequestPayload> Payloads);

public record SignNonQesRequest(string WorkplaceId, IEnumerable<SignDocumentRequestPayload> Payloads);
