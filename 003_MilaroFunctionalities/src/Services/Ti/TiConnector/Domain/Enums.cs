/*
 * Domain enumerations for card types, connection and PIN states, the outcomes of PIN unblock and
 * change operations, and kinds of TI device.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

/// <summary>
/// The explicit values 0 to 5 tie each card type to a fixed integer, so stored numbers keep their
/// meaning even if members are reordered.
/// </summary>
public enum CardTypeEnum
{
    EGK = 0,
    HBA = 1,
    SMCB = 2,
    SMCKT = 3,
    SMCK = 4,
    OTHER = 5
}

public enum ConnectionStatus
{
    Online,
    Offline,
}

public enum PinStatusEnum
{
    Verified,
    TransportPin,
    EmptyPin,
    Blocked,
    Verifiable
}

/// <summary>
/// Same members as the change-PIN result, plus IsNotBlocked.
/// </summary>
public enum TiCardPinUnBlockResultEnum
{
    Error,
    Ok,
    Rejected,
    WasBlocked,
    NowBlocked,
    TransportPin,
    IsNotBlocked
}

public enum TiChangeCardPinResultEnum
{
    Error,
    Ok,
    Rejected,
    WasBlocked,
    NowBlocked,
    TransportPin
}

public enum TiDeviceType
{
    CardTerminal,
    Connector
}
