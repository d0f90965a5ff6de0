/*
 * Maps crypto data between API DTOs and adapter types: signing responses become non-QES response
 * DTOs, and a non-QES DTO becomes an adapter request.
 */
using System.Collections.Generic;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.TiCommunication.Responses;

namespace Milaro.Functionalities.Services.Ti.Mapping.Interfaces;

public interface ICryptoMapper
{
    IEnumerable<SignNonQesResponseDto> ToSignNonQesResponseDtos(
        IEnumerable<SignDocumentResponse> input);

    SignNonQesRequest ToSignNonQesRequest(
        SignNonQesDto input);
}
