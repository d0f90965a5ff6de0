/*
 * Translates non-QES signing data between the API DTOs and the adapter types. It works the same
 * way as BillingMapper but produces the SignNonQes DTO types.
 */
using System.Collections.Generic;
using System.Linq;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.TiCommunication.Responses;

namespace Milaro.Functionalities.Services.Ti.Mapping.Mappers;

public class CryptoMapper : ICryptoMapper
{
    public IEnumerable<SignNonQesResponseDto> ToSignNonQesResponseDtos(IEnumerable<SignDocumentResponse> input)
    {
        // Select is deferred, so nothing is mapped until the result is enumerated; each response's
        // payload list is built as that response is produced.
        return input.Select(response => new SignNonQesResponseDto(
            response.JobNumber,
            response.Payloads.Select(ToPayloadDto).ToList()));
    }

    public SignNonQesRequest ToSignNonQesRequest(SignNonQesDto input)
    {
        // Each payload keeps its Id, RequestId, ShortText and EncodedDocument unchanged.
        return new SignNonQesRequest(
            input.WorkplaceId,
            input.Payloads.Select(payload => new SignDocumentRequestPayload(
                payload.Id, payload.RequestId, payload.ShortText, payload.EncodedDocument)).ToList());
    }

    /// <summary>
    /// Any payload type other than success or error throws ArgumentOutOfRangeException, which stops
    /// the whole mapping.
    /// </summary>
    private static SignNonQesDocumentResponsePayloadDto ToPayloadDto(SignDocumentResponsePayload payload) => payload switch
    {
        SignDocumentSuccessPayload success => new SignNonQesDocumentSuccessPayloadDto
        {
            RequestId = success.RequestId,
            EncodedDocument = success.EncodedDocument
        },
        SignDocumentErrorPayload error => new SignNonQesDocumentErrorPayloadDto
        {
            RequestId = error.RequestId,
            Error = error.Error
        },
        _ => throw new ArgumentOutOfRangeException(nameof(payload), payload, null)
    };
}
