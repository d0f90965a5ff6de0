/*
 * Names the card by handle, and the PIN type, to verify.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiVerifyPinDto
{
    public string CardHandle { get; set; }

    public string PinType { get; set; }
}
