using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

/// <summary>
/// Types of the devices
/// </summary>
[SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Non-Standard Object-Mapping")]
#pragma warning disable CA1707 // Entferne die Unterstriche aus Bezeichnern
[JsonConverter(typeof(StringEnumConverter))]
public enum TiDeviceTypeEnumDto
{
    /// <summary>
    /// Card terminal from Kartenterminalverbund
    /// </summary>
    CardTerminal,

    /// <summary>
    /// Typically comfort connector or other connector supporting multiple workplaces
    /// </summary>
    Connector,

    /// <summary>
    /// Device is unknown
    /// </summary>
    Unknown
}
#pragma warning restore CA1707 // Entferne die Unterstriche aus Bezeichnern
