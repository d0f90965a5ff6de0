/*
 * Abstract base holding a device's identity, a slot count, its card slots and a device-type value.
 * The concrete subclasses add nothing, so they differ only by runtime type.
 */
using System.Collections.Generic;
using GematikAdapter.TiCommunication.Implementation.WebServiceImplementation.Marshaling.DataTypes;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

public abstract class TiDeviceInformationDto
{
    public string Id { get; set; } 

    public string Name { get; set; } 

    /// <summary>
    /// The slot count is a string, and no code here ties it to the number of entries in CardSlots.
    /// </summary>
    public string SlotCount { get; set; } 

    public List<CardSlotDto> CardSlots { get; set; }

    public TiDeviceTypeEnumDto TiDeviceType { get; set; } 

}
