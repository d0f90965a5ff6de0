using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

/// <summary>
/// Status of the card pin
/// </summary>
[SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Non-Standard Object-Mapping")]
#pragma warning disable CA1707 // Entferne die Unterstriche aus Bezeichnern
[JsonConverter(typeof(StringEnumConverter))]
public enum PinStatusEnumDto
{
    /// <summary>
    /// Pin is verified
    /// </summary>
    Verified,

    /// <summary>
    /// Pin is the transport pin
    /// </summary>
    TransportPin,

    /// <summary>
    /// Pin is Empty
    /// </summary>
    EmptyPin,

    /// <summary>
    /// Pin is blocked
    /// </summary>
    Blocked,

    /// <summary>
    /// Required to verify further use of a key
    /// </summary>
    Verifiable
}
#pragma warning restore CA1707 // Entferne die Unterstriche aus Bezeichnern
