/*
 * Maps a card type to the PIN type names it uses: SMCB to PIN.SMC, EGK to PIN.CH, and HBA to both
 * PIN.CH and PIN.QES.
 */
using System.Collections.Generic;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector;

public static class CardPinTypeHelper
{
    /// <summary>
    /// The constants declared below are compile-time values, so using them here before their
    /// declaration is valid.
    /// </summary>
    private static readonly Dictionary<CardTypeEnum, List<string>> CardTypeToPinType = new()
    {
        { CardTypeEnum.SMCB, new List<string> { PIN_TYPE_SMC } },
        { CardTypeEnum.EGK, new List<string> { PIN_TYPE_CH } },
        { CardTypeEnum.HBA, new List<string> { PIN_TYPE_CH, PIN_TYPE_QES } }
    };

    public const string PIN_TYPE_SMC = "PIN.SMC";
    public const string PIN_TYPE_CH = "PIN.CH";
    public const string PIN_TYPE_QES = "PIN.QES";
    /// <summary>
    /// Returns null, not an empty list, for a card type absent from the map.
    /// </summary>
    public static List<string>? GetPinTypes(CardTypeEnum cardType) => CardTypeToPinType.GetValueOrDefault(cardType);
}
