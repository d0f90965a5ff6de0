/*
 * Result of a PIN unblock: the outcome, plus a count of remaining tries that can be null.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiCardPinUnBlockResponseDto
{
    public int? LeftTries { get; set; }

    public TiCardPinUnBlockResultEnumDto UnblockPinResult { get; set; }
}
