/*
 * Names the card by its handle, and the PIN type, for a PIN change.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiChangeCardPinDto
{
    public string CardHandle { get; set; }

    public string PinType { get; set; }
}
