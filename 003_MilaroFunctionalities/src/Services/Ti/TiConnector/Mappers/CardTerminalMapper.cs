/*
 * Turns a connector card terminal record into device information tagged as a card terminal.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class CardTerminalMapper
{
    public static TiDeviceInformation ToCardTerminalInformation(this CardTerminalInfoType cardTerminalInfo)
    {
        // Built as CardTerminalInformation but returned as TiDeviceInformation.
        return new CardTerminalInformation
        {
            Id = cardTerminalInfo.CtId,
            Name = cardTerminalInfo.Name,
            SlotCount = cardTerminalInfo.Slots,
            Connected = cardTerminalInfo.Connected,
            TiDeviceType = TiDeviceType.CardTerminal
        };
    }
}
