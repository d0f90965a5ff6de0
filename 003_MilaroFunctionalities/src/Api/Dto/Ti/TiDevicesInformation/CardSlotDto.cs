/*
 * Pairs a slot identifier with the information about the card in that slot.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

public class CardSlotDto
{
    public string SlotId { get; set; }

    public CardInformationDto CardInformation { get; set; }
}
