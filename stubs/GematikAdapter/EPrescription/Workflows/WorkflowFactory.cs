// Stand-in for the outside TI adapter library GematikAdapter (not the real library): hands each
// request to the local task store or the local card.
using System.Text;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.TiCommunication.Implementation;
using GematikAdapter.TiCommunication.Responses;

namespace GematikAdapter.EPrescription.Workflows;

internal class WorkflowFactory(TaskStore tasks, LocalCard card) : IWorkflowFactory
{
    private int _jobCount;

    /// <summary>
    /// Results: string (FHIR XML; JSON for FetchTokens) for the task and charge-item requests,
    /// IEnumerable&lt;SignDocumentResponse&gt; for signing, DecryptResponse for decrypting.
    /// </summary>
    public Task<TResult> ExecuteAsync<TResult, TRequest>(TRequest request)
    {
        object result = request switch
        {
            FetchTokensRequest r => tasks.FetchTokens(r),
            AcceptRequest r => tasks.Accept(r),
            RejectRequest r => tasks.Reject(r),
            AbortRequest r => tasks.Abort(r),
            CloseRequest r => tasks.Close(r),
            ReceiptRequest r => tasks.Receipt(r),
            ChargeItemAddRequest r => tasks.AddChargeItem(r),
            ChargeItemEditRequest r => tasks.EditChargeItem(r),
            ChargeItemGetRequest r => tasks.GetChargeItem(r),
            SignQesRequest r => Sign(r.Payloads),
            SignNonQesRequest r => Sign(r.Payloads),
            DecryptRequest r => new DecryptResponse(Encoding.UTF8.GetString(card.Decrypt(Convert.FromBase64String(r.Data)))),
            _ => throw new NotSupportedException($"No workflow for {typeof(TRequest).Name}")
        };

        return Task.FromResult((TResult)result);
    }

    /// <summary>One job per request; a document without content gets an error payload.</summary>
    private IEnumerable<SignDocumentResponse> Sign(IEnumerable<SignDocumentRequestPayload> payloads)
    {
        var jobNumber = $"JOB-{Interlocked.Increment(ref _jobCount):D3}";
        var results = payloads
            .Select(payload => payload.EncodedDocument is { Length: > 0 }
                ? (SignDocumentResponsePayload)new SignDocumentSuccessPayload(payload.RequestId, card.Sign(payload.EncodedDocument))
                : new SignDocumentErrorPayload(payload.RequestId, "The document is empty"))
            .ToList();

        return new[] { new SignDocumentResponse(jobNumber, results) };
    }
}
