using Milaro.Functionalities.Api.Dto.Ti.TiConnector;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class CardMapper
{
    /// <summary>
    /// Copies the card fields one to one. The certificate expiration is read only when
    /// CertificateExpirationDateSpecified is true and is null otherwise, so an unsupplied date
    /// never passes through as a value. The card type goes through ToCardType, which never throws.
    /// </summary>
    public static CardInformation ToCardInformation(this CardInfoType cardInfo)
    {
        return new CardInformation
        {
            CardHandle = cardInfo.CardHandle,
            CardHolder = cardInfo.CardHolderName,
            CertificateExpiration =
                cardInfo.CertificateExpirationDateSpecified ? cardInfo.CertificateExpirationDate : null,
            Kvnr = cardInfo.Kvnr,
            CardType = ToCardType(cardInfo.CardType),
            ICSSN = cardInfo.Iccsn,
            CardTerminalId = cardInfo.CtId,
            CardTerminalSlotId = cardInfo.SlotId
        };
    }

    /// <summary>
    /// Maps the five known connector PIN states one to one. Any other value, such as an integer
    /// cast outside the enum, throws ArgumentOutOfRangeException.
    /// </summary>
    public static PinStatusEnum ToPinStatus(this global::TiConnector.Communication.CardService.PinStatusEnum pinStatus)
    {
        return pinStatus switch
        {
            global::TiConnector.Communication.CardService.PinStatusEnum.VERIFIED => PinStatusEnum.Verified,
            global::TiConnector.Communication.CardService.PinStatusEnum.TRANSPORT_PIN => PinStatusEnum.TransportPin,
            global::TiConnector.Communication.CardService.PinStatusEnum.EMPTY_PIN => PinStatusEnum.EmptyPin,
            global::TiConnector.Communication.CardService.PinStatusEnum.BLOCKED => PinStatusEnum.Blocked,
            global::TiConnector.Communication.CardService.PinStatusEnum.VERIFIABLE => PinStatusEnum.Verifiable,
            _ => throw new ArgumentOutOfRangeException(nameof(pinStatus), pinStatus, null)
        };
    }
    
    /// <summary>
    /// Unlike the PIN mappers, an unknown card type does not throw. It maps to OTHER, so a card of
    /// an unlisted type still yields a CardInformation.
    /// </summary>
    private static CardTypeEnum ToCardType(this CardTypeType cardType)
    {
        return cardType switch
        {
            CardTypeType.EGK => CardTypeEnum.EGK,
            CardTypeType.HBA => CardTypeEnum.HBA,
            CardTypeType.SMCB => CardTypeEnum.SMCB,
            CardTypeType.SMCKT => CardTypeEnum.SMCKT,
            _ => CardTypeEnum.OTHER
        };

    }
    
    public static TiCardPinUnBlockResponse ToDomainResponse(this global::TiConnector.Communication.CardService.PinResponseType response)
    {
        if (response == null)
        {
            throw new ArgumentNullException(nameof(response), "Response or inner response cannot be null");
        }

        // LeftTries arrives as a string and stays null when it does not parse as an int: "3" gives
        // 3, while null, "" or "n/a" give null, so a missing count is not reported as zero.
        int? leftTries = null;
        if (int.TryParse(response.LeftTries, out int parsedValue))
        {
            leftTries = parsedValue;
        }
        
        return new TiCardPinUnBlockResponse
        {
            UnblockPinResult = ToDomainPinResultEnum(response.PinResult),
            LeftTries = leftTries
        };
    }
    
    /// <summary>
    /// Covers six connector results. The domain enum's IsNotBlocked has no connector counterpart
    /// here, so this mapping never yields it.
    /// </summary>
    private static TiCardPinUnBlockResultEnum ToDomainPinResultEnum(this global::TiConnector.Communication.CardService.PinResultEnum pinResult)
    {
        return pinResult switch
        {
            global::TiConnector.Communication.CardService.PinResultEnum.ERROR => TiCardPinUnBlockResultEnum.Error,
            global::TiConnector.Communication.CardService.PinResultEnum.OK => TiCardPinUnBlockResultEnum.Ok,
            global::TiConnector.Communication.CardService.PinResultEnum.REJECTED => TiCardPinUnBlockResultEnum.Rejected,
            global::TiConnector.Communication.CardService.PinResultEnum.WASBLOCKED => TiCardPinUnBlockResultEnum.WasBlocked,
            global::TiConnector.Communication.CardService.PinResultEnum.NOWBLOCKED => TiCardPinUnBlockResultEnum.NowBlocked,
            global::TiConnector.Communication.CardService.PinResultEnum.TRANSPORT_PIN => TiCardPinUnBlockResultEnum.TransportPin,
            _ => throw new ArgumentOutOfRangeException(nameof(pinResult), pinResult, null)
        };
    }

    /// <summary>
    /// Second step of the unblock path. LeftTries passes through unchanged, including null.
    /// </summary>
    public static TiCardPinUnBlockResponseDto ToDto(this TiCardPinUnBlockResponse response)
    {
        if (response == null)
        {
            throw new ArgumentNullException(nameof(response), "Response or inner response cannot be null");
        }
        
        // This ToDto call resolves to the private enum overload because its argument is a
        // TiCardPinUnBlockResultEnum.
        return new TiCardPinUnBlockResponseDto
        {
            UnblockPinResult = ToDto(response.UnblockPinResult),
            LeftTries = response.LeftTries
        };
    }
    
    private static TiCardPinUnBlockResultEnumDto ToDto(this TiCardPinUnBlockResultEnum pinResult)
    {
        return pinResult switch
        {
            TiCardPinUnBlockResultEnum.Error => TiCardPinUnBlockResultEnumDto.Error,
            TiCardPinUnBlockResultEnum.Ok => TiCardPinUnBlockResultEnumDto.Ok,
            TiCardPinUnBlockResultEnum.Rejected => TiCardPinUnBlockResultEnumDto.Rejected,
            TiCardPinUnBlockResultEnum.WasBlocked => TiCardPinUnBlockResultEnumDto.WasBlocked,
            TiCardPinUnBlockResultEnum.NowBlocked => TiCardPinUnBlockResultEnumDto.NowBlocked,
            TiCardPinUnBlockResultEnum.TransportPin => TiCardPinUnBlockResultEnumDto.TransportPin,
            TiCardPinUnBlockResultEnum.IsNotBlocked => TiCardPinUnBlockResultEnumDto.IsNotBlocked,
            _ => throw new ArgumentOutOfRangeException(nameof(pinResult), pinResult, null)
        };
    }
    
    public static TiChangeCardPinResponse ToDomain(this global::TiConnector.Communication.CardService.PinResponseType response)
    {
        if (response == null)
        {
            throw new ArgumentNullException(nameof(response), "Response or inner response cannot be null");
        }

        // Same parse rule as the unblock path: an unparsable LeftTries gives null, not zero.
        int? leftTries = null;
        if (int.TryParse(response.LeftTries, out int parsedValue))
        {
            leftTries = parsedValue;
        }
        
        return new TiChangeCardPinResponse
        {
            ChangeCardPinResult = ToDomain(response.PinResult),
            LeftTries = leftTries
        };
    }
    
    private static TiChangeCardPinResultEnum ToDomain(this global::TiConnector.Communication.CardService.PinResultEnum pinResult)
    {
        return pinResult switch
        {
            global::TiConnector.Communication.CardService.PinResultEnum.ERROR => TiChangeCardPinResultEnum.Error,
            global::TiConnector.Communication.CardService.PinResultEnum.OK => TiChangeCardPinResultEnum.Ok,
            global::TiConnector.Communication.CardService.PinResultEnum.REJECTED => TiChangeCardPinResultEnum.Rejected,
            global::TiConnector.Communication.CardService.PinResultEnum.WASBLOCKED => TiChangeCardPinResultEnum.WasBlocked,
            global::TiConnector.Communication.CardService.PinResultEnum.NOWBLOCKED => TiChangeCardPinResultEnum.NowBlocked,
            global::TiConnector.Communication.CardService.PinResultEnum.TRANSPORT_PIN => TiChangeCardPinResultEnum.TransportPin,
            _ => throw new ArgumentOutOfRangeException(nameof(pinResult), pinResult, null)
        };
    }

    public static TiChangeCardPinResponseDto ToDto(this TiChangeCardPinResponse response)
    {
        if (response == null)
        {
            throw new ArgumentNullException(nameof(response), "Response or inner response cannot be null");
        }
        
        // The DTO property is named ChangePinPinResult and receives the mapped
        // ChangeCardPinResult.
        return new TiChangeCardPinResponseDto
        {
            ChangePinPinResult = ToDto(response.ChangeCardPinResult),
            LeftTries = response.LeftTries
        };
    }
    
    private static TiChangeCardPinResultEnumDto ToDto(this TiChangeCardPinResultEnum pinResult)
    {
        return pinResult switch
        {
            TiChangeCardPinResultEnum.Error => TiChangeCardPinResultEnumDto.Error,
            TiChangeCardPinResultEnum.Ok => TiChangeCardPinResultEnumDto.Ok,
            TiChangeCardPinResultEnum.Rejected => TiChangeCardPinResultEnumDto.Rejected,
            TiChangeCardPinResultEnum.NowBlocked => TiChangeCardPinResultEnumDto.NowBlocked,
            TiChangeCardPinResultEnum.TransportPin => TiChangeCardPinResultEnumDto.TransportPin,
            TiChangeCardPinResultEnum.WasBlocked => TiChangeCardPinResultEnumDto.WasBlocked,
            _ => throw new ArgumentOutOfRangeException(nameof(pinResult), pinResult, null)
        };
    }

}
