/*
 * Pairs a workstation's ids and names on both sides with its IP address.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;

public record TiConfigWorkstationDto
    (string WorkstationIdStella, string WorkstationNameStella, string WorkstationNameConnector, string IpAddress);
