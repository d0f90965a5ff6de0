/*
 * Response listing devices typed by the abstract base, so one list can mix any concrete subclasses
 * of it.
 */
using System.Collections.Generic;
using GematikAdapter.TiCommunication.Implementation.WebServiceImplementation.Marshaling.DataTypes;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

public class TiDevicesInformationResponseDto
{
    public List<TiDeviceInformationDto> TiDeviceInformations { get; set; }
}
