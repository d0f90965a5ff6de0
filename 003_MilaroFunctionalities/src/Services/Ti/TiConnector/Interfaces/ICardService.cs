/*
 * Card PIN operations, each addressed by card handle and PIN type: reading the PIN status,
 * verifying the PIN, unblocking it while setting a new one, and changing it.
 */
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface ICardService
{
    public Task<PinStatus> GetPinStatusAsync(
        string cardHandle,
        string pinType,
        string? userId = null);

    /// <summary>
    /// Returns only a boolean, while unblock and change return result objects.
    /// </summary>
    public Task<bool> VerifyPinAsync(
        string cardHandle,
        string pinType);

    public Task<TiCardPinUnBlockResponse> UnblockCardPinAndSetNewPinAsync(
        string cardHandle,
        string pinType);

    public Task<TiChangeCardPinResponse> ChangeCardPinAsync(
        string cardHandle,
        string pinType);
}
