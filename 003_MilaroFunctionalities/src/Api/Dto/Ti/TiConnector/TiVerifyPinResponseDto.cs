/*
 * Result of verifying a PIN: it echoes the card handle and PIN type, with a success flag and a
 * result string.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiVerifyPinResponseDto
{
    public string CardHandle { get; set; }

    public string PinType { get; set; }

    public bool Success { get; set; }

    public string VerifyPinResult { get; set; }
}
