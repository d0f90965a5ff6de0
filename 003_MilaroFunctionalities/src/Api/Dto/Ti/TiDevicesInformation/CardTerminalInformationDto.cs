/*
 * Concrete device type that adds nothing to the abstract base, so it can be instantiated.
 */
using GematikAdapter.TiCommunication.Implementation.WebServiceImplementation.Marshaling.DataTypes;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

public class CardTerminalInformationDto : TiDeviceInformationDto
{
}
