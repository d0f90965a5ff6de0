/*
 * Maps billing data between API DTOs and adapter types: signing responses become QES response
 * DTOs, and a QES DTO becomes an adapter request.
 */
using System.Collections.Generic;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;
using GematikAdapter.EPrescription.Models;
using GematikAdapter.TiCommunication.Responses;

namespace Milaro.Functionalities.Services.Ti.Mapping.Interfaces;

public interface IBillingMapper
{
    IEnumerable<SignQesResponseDto> ToSignQesResponseDtos(
        IEnumerable<SignDocumentResponse> input
    );

    SignQesRequest ToSignQesRequest(
        SignQesDto input
    );
}
