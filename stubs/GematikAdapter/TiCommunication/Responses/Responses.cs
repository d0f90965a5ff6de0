// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the results of
// the signing and decrypting workflows.
namespace GematikAdapter.TiCommunication.Responses;

/// <summary>One signing job: its number and one payload per document of the request.</summary>
public record SignDocumentResponse(string JobNumber, IList<SignDocumentResponsePayload> Payloads);

public abstract record SignDocumentResponsePayload(string RequestId);

/// <summary>EncodedDocument is a CMS signed-data message (PKCS#7) that encloses the document and the signer's certificate.</summary>
public record SignDocumentSuccessPayload(string RequestId, byte[] EncodedDocument) : SignDocumentResponsePayload(RequestId);

public record SignDocumentErrorPayload(string RequestId, string Error) : SignDocumentResponsePayload(RequestId);

public record DecryptResponse(string Data);
