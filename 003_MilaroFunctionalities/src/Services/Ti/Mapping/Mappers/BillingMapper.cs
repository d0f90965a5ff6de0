/*
 * Translates QES signing data between the API DTOs and the adapter's request and response types.
 * Request fields pass straight through. Each response keeps its job number and maps every payload
 * to a success or error DTO according to its runtime type.
 */
using System.Collections.Generic;
using System.Linq;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.TiCommunication.Responses;

namespace Milaro.Functionalities.Services.Ti.Mapping.Mappers;

public class BillingMapper : IBillingMapper
{
    public IEnumerable<SignQesResponseDto> ToSignQesResponseDtos(IEnumerable<SignDocumentResponse> input)
    {
        // Select is deferred, so nothing is mapped until the result is enumerated, and enumerating
        // twice repeats the work.
        return input.Select(response => new SignQesResponseDto(
            response.JobNumber,
            response.Payloads.Select(ToPayloadDto).ToList()));
    }

    public SignQesRequest ToSignQesRequest(SignQesDto input)
    {
        return new SignQesRequest(
            input.WorkplaceId,
            input.Payloads.Select(payload => new SignDocumentRequestPayload(
                payload.Id, payload.RequestId, payload.ShortText, payload.EncodedDocument)).ToList());
    }

    /// <summary>
    /// Any payload type other than success or error throws ArgumentOutOfRangeException, which
    /// aborts the whole enumeration.
    /// </summary>
    private static SignDocumentResponsePayloadDto ToPayloadDto(SignDocumentResponsePayload payload) => payload switch
    {
        SignDocumentSuccessPayload success => new SignDocumentSuccessPayloadDto
        {
            RequestId = success.RequestId,
            EncodedDocument = success.EncodedDocument
        },
        SignDocumentErrorPayload error => new SignDocumentErrorPayloadDto
        {
            RequestId = error.RequestId,
            Error = error.Error
        },
        _ => throw new ArgumentOutOfRangeException(nameof(payload), payload, null)
    };
}
