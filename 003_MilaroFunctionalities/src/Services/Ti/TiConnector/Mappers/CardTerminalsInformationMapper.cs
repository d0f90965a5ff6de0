/*
 * Converts the domain list of TI devices into the API response DTO. Each device is matched by its
 * runtime type. Card terminals and connectors become their own DTO types, with id, name, slot
 * count and cards copied across as slots. Any other entry, or a null one, becomes a null element.
 * Card, PIN status, card type and device type values go through private ToDto overloads, which
 * fall back to null, OTHER or Unknown for values they do not list.
 */
using Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class CardTerminalsInformationMapper
{
    /// <summary>
    /// The output list keeps the input order and length, so devices that cannot be mapped stay in
    /// it as null entries.
    /// </summary>
    public static TiDevicesInformationResponseDto ToDto(this IList<TiDeviceInformation> tiDevicesInformation)
    {
        return new TiDevicesInformationResponseDto
        {
            TiDeviceInformations = tiDevicesInformation
                .Select(tiDeviceInformation => tiDeviceInformation.ToDto())
                .ToList(),
        };
    }

    /// <summary>
    /// A device whose Cards is null gets null CardSlots, not an empty list. Slots are built from
    /// cards, each taking its SlotId from CardTerminalSlotId, so a slot with no card does not
    /// appear.
    /// </summary>
    private static TiDeviceInformationDto? ToDto(this TiDeviceInformation? domain)
    {
        return domain switch
        {
            CardTerminalInformation cardTerminalInformation => new CardTerminalInformationDto
            {
                Id = cardTerminalInformation.Id,
                Name = cardTerminalInformation.Name,
                TiDeviceType = cardTerminalInformation.TiDeviceType.ToDto(),
                SlotCount = cardTerminalInformation.SlotCount,
                CardSlots = cardTerminalInformation.Cards?.Select(cardInformation => new CardSlotDto
                {
                    SlotId = cardInformation.CardTerminalSlotId,
                    CardInformation = cardInformation.ToDto(),
                }).ToList(),
            },
            ConnectorInformation connectorInformation => new ConnectorInformationDto
            {
                Id = connectorInformation.Id,
                Name = connectorInformation.Name,
                TiDeviceType = connectorInformation.TiDeviceType.ToDto(),
                SlotCount = connectorInformation.SlotCount,
                CardSlots = connectorInformation.Cards?.Select(cardInformation => new CardSlotDto
                {
                    SlotId = cardInformation.CardTerminalSlotId,
                    CardInformation = cardInformation.ToDto(),
                }).ToList(),
            },
            _ => null,
        };
    }
    
    private static CardInformationDto ToDto(this CardInformation card)
    {
        return new CardInformationDto
        {
            CardHandle = card.CardHandle,
            CardHolder = card.CardHolder,
            ICSSN = card.ICSSN,
            CertificateExpiration = card.CertificateExpiration,
            CardType = card.CardType.ToDto(),
            PinStatus = card.PinStatus.ToDto()
        };
    }
    
    /// <summary>
    /// A null or unlisted PIN status becomes a null DTO value instead of throwing.
    /// </summary>
    private static PinStatusEnumDto? ToDto(this PinStatusEnum? pinStatus)
    {
        return pinStatus switch
        {
            PinStatusEnum.Verified => PinStatusEnumDto.Verified,
            PinStatusEnum.TransportPin => PinStatusEnumDto.TransportPin,
            PinStatusEnum.EmptyPin => PinStatusEnumDto.EmptyPin,
            PinStatusEnum.Blocked => PinStatusEnumDto.Blocked,
            PinStatusEnum.Verifiable => PinStatusEnumDto.Verifiable,
            _ => null
        };
    }
    
    /// <summary>
    /// Any card type not listed collapses to OTHER, so the DTO cannot tell those types apart.
    /// </summary>
    private static CardTypeEnumDto ToDto(this CardTypeEnum cardType)
    {
        return cardType switch
        {
            CardTypeEnum.EGK => CardTypeEnumDto.EGK,
            CardTypeEnum.HBA => CardTypeEnumDto.HBA,
            CardTypeEnum.SMCB => CardTypeEnumDto.SMCB,
            CardTypeEnum.SMCKT => CardTypeEnumDto.SMCKT,
            CardTypeEnum.SMCK => CardTypeEnumDto.SMCK,
            _ => CardTypeEnumDto.OTHER,
        };
    }

    /// <summary>
    /// Unlisted device types map to Unknown instead of throwing.
    /// </summary>
    private static TiDeviceTypeEnumDto ToDto(this TiDeviceType tiDeviceType)
    {
        return tiDeviceType switch
        {
            TiDeviceType.CardTerminal => TiDeviceTypeEnumDto.CardTerminal,
            TiDeviceType.Connector => TiDeviceTypeEnumDto.Connector,
            _ => TiDeviceTypeEnumDto.Unknown
        };
    }
}
