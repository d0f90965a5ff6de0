/*
 * Connector settings (URL, certificate and password) plus the workstations to configure, sent as a
 * request deriving from BaseRequestDto.
 */
#region

using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Common;
using Newtonsoft.Json;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;

public record TelematikConfigurationDto(string Url, string Certificate, string Password,
    List<TiConfigWorkstationDto> TiWorkstations) : BaseRequestDto;
