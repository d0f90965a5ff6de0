namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

/// <summary>
/// A device seen through the connector, with the cards in its slots.
/// </summary>
public abstract class TiDeviceInformation
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string SlotCount { get; set; }
    public bool Connected { get; set; }
    public TiDeviceType TiDeviceType { get; set; }
    public List<CardInformation> Cards { get; set; }
}

public class CardTerminalInformation : TiDeviceInformation
{
}

public class ConnectorInformation : TiDeviceInformation
{
}
