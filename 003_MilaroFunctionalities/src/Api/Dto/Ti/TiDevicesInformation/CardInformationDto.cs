/*
 * Plain data holder for one card's identifying strings and its card type. Certificate expiration
 * and PIN status are nullable, so a card can be described without them.
 */
using GematikAdapter.TiCommunication.Implementation;
using GematikAdapter.TiCommunication.Implementation.WebServiceImplementation.Marshaling.DataTypes;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

public class CardInformationDto
{
    public string CardHandle { get; set; } 

    public string CardHolder { get; set; } 

    public string ICSSN { get; set; } 

    public DateTime? CertificateExpiration { get; set; } 

    public CardTypeEnumDto CardType { get; set; } 

    public PinStatusEnumDto? PinStatus { get; set; } 
}
