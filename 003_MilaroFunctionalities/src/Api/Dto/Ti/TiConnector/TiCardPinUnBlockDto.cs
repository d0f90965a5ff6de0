/*
 * Plain property bag holding a card handle and a PIN type as strings.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiCardPinUnBlockDto
{
    public string CardHandle { get; set; } 
    public string PinType { get; set; } 
}
