/*
 * Outcome of a PIN change, with an optional count of remaining tries.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiChangeCardPinResponseDto
{
    public int? LeftTries { get; set; }

    public TiChangeCardPinResultEnumDto ChangePinPinResult { get; set; }
}
