/*
 * Response that carries a single identifier string.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;

public record TelematikIdResponseDto(string Id);
