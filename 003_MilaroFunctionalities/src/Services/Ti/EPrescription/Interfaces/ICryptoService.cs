/*
 * Crypto calls: non-QES signing, which returns a sequence of responses, and message decryption,
 * which returns one response; Describe supplies the route description.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;

public interface ICryptoService
{
    public IRouteDescription Describe(SimpleRouteDescription description);

    /// <summary>
    /// BP1.11
    /// </summary>
    Task<IEnumerable<SignNonQesResponseDto>> SignNonQesAsync(SignNonQesDto requestDto);

    /// <summary>
    /// BP2.3
    /// </summary>
    Task<DecryptMessageResponseDto> DecryptMessageAsync(DecryptMessageDto requestDto);
}
