/*
 * Reports a PIN unblock result and, optionally, the tries left.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class TiCardPinUnBlockResponse
{
    public TiCardPinUnBlockResultEnum UnblockPinResult { get; set; }
    public int? LeftTries { get; set; }
}
