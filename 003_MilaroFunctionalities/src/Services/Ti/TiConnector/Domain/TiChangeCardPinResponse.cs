/*
 * Reports a PIN change result and, optionally, the tries left.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class TiChangeCardPinResponse
{
    public TiChangeCardPinResultEnum ChangeCardPinResult { get; set; }
    public int? LeftTries { get; set; }
}
