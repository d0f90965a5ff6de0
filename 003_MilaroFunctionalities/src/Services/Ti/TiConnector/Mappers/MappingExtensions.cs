/*
 * Converts domain card types into the connector EventService CardTypeType.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class MappingExtensions
{
   /// <summary>
   /// Only EGK, HBA and SMCB have a counterpart. Any other card type, including SMCKT and SMCK,
   /// throws ArgumentOutOfRangeException.
   /// </summary>
   public static CardTypeType ToTiType(this CardTypeEnum cardType)
      => cardType switch
      {
         CardTypeEnum.EGK => CardTypeType.EGK,
         CardTypeEnum.HBA => CardTypeType.HBA,
         CardTypeEnum.SMCB => CardTypeType.SMCB,
         _ => throw new ArgumentOutOfRangeException(nameof(cardType), cardType, null),
      };
}
