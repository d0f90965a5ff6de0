using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;

namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

/// <summary>
/// Result of trying to unblock the card pin
/// </summary>
[SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Non-Standard Object-Mapping")]
#pragma warning disable CA1707 // Entferne die Unterstriche aus Bezeichnern
[JsonConverter(typeof(StringEnumConverter))]
public enum TiCardPinUnBlockResultEnumDto
{
    /// <summary>
    /// An Error occured
    /// </summary>
    Error,

    /// <summary>
    /// The operation succeeded
    /// </summary>
    Ok,

    /// <summary>
    /// Caller rejected the PIN entry 
    /// </summary>
    Rejected,

    /// <summary>
    /// The operation succeded and showed the PIN was blocked before
    /// </summary>
    WasBlocked,

    /// <summary>
    /// The operation failed and caused the PIN to be blocked
    /// </summary>
    NowBlocked,

    /// <summary>
    /// The PIN is still the Transport Pin
    /// </summary>
    TransportPin,

    /// <summary>
    /// The PIN has not been blocked, so no operation was necessary
    /// </summary>
    IsNotBlocked
}
#pragma warning restore CA1707 // Entferne die Unterstriche aus Bezeichnern
