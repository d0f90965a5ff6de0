using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;

namespace Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;

/// <summary>
/// Infos about card
/// </summary>
[SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Non-Standard Object-Mapping")]
#pragma warning disable CA1707 // Entferne die Unterstriche aus Bezeichnern
[JsonConverter(typeof(StringEnumConverter))]
public enum CardTypeEnumDto
{
    /// <summary>
    /// Electronic health card
    /// </summary>
    EGK,

    /// <summary>
    /// Medical staff card
    /// </summary>
    HBA,

    /// <summary>
    /// Security module card of type B
    /// </summary>
    SMCB,

    /// <summary>
    /// Terminal security module card
    /// </summary>
    SMCKT,

    /// <summary>
    /// Connector security module card
    /// </summary>
    SMCK,

    /// <summary>
    /// Not specified
    /// </summary>
    OTHER
}
#pragma warning restore CA1707 // Entferne die Unterstriche aus Bezeichnern
