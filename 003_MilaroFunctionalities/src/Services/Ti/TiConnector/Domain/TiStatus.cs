namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

/// <summary>
/// The SMC-B entries stay null when no SMC-B card is found.
/// </summary>
public class TiStatus
{
    public ConnectorStatus ConnectorStatus { get; set; }
    public CardInformation SmcbCardInformation { get; set; }
    public PinStatus SmcbPinStatus { get; set; }
}
