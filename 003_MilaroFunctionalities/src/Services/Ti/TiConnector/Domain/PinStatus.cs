/*
 * Holds a PIN's state together with the number of tries left.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class PinStatus
{
    public int LeftTries { get; set; }
    public PinStatusEnum Status { get; set; }
}
