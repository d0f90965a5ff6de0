/*
 * Asynchronous e-prescription calls to accept, reject, abort and close a prescription and to fetch
 * tokens, each with its own request and response type; Describe supplies the route description.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;

public interface IEPrescriptionService
{
    IRouteDescription Describe(SimpleRouteDescription description);
    /// <summary>
    /// BP1.7
    /// </summary>
    Task<AcceptErxResponse> AcceptAsync(AcceptErxRequest requestDto);

    /// <summary>
    /// BP1.7
    /// </summary>
    Task<RejectErxResponse> RejectAsync(RejectErxRequest requestDto);

    /// <summary>
    /// BP1.9
    /// </summary>
    Task<AbortErxResponse> AbortAsync(AbortErxRequest requestDto);

    /// <summary>
    /// BP1.10
    /// </summary>
    Task<CloseErxResponse> CloseAsync(CloseErxRequest requestDto);

    /// <summary>
    /// BP2.4
    /// </summary>
    Task<FetchErxTokensResponse> FetchTokensAsync(FetchErxTokensRequest request);
}
