/*
 * Billing calls for e-prescriptions: receipts, QES signing, and adding, editing and reading charge
 * items, all asynchronous; Describe is the one synchronous member.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;

public interface IBillingService
{
    IRouteDescription Describe(SimpleRouteDescription description);

    Task<ReceiptResponseDto> ReceiptAsync(ReceiptDto requestDto);

    /// <summary>
    /// Returns several responses for one request; each lists payloads that are either a success
    /// subtype holding signed bytes or an error subtype holding a message, and both carry a
    /// RequestId.
    /// </summary>
    Task<IEnumerable<SignQesResponseDto>> SignQesAsync(SignQesDto requestDto);

    /// <summary>
    /// BP2.1
    /// BP2.2
    /// </summary>
    Task<ChargeItemAddResponseDto> AddChargeItemAsync(ChargeItemAddDto requestDto);

    /// <summary>
    /// BP2.1
    /// BP2.2
    /// </summary>
    Task<ChargeItemEditResponseDto> EditChargeItemAsync(ChargeItemEditDto requestDto);

    /// <summary>
    /// BP2.1
    /// BP2.2
    /// </summary>
    Task<ChargeItemGetResponseDto> GetChargeItemAsync(ChargeItemGetDto requestDto);
}
