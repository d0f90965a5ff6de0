/*
 * Health status with three values, numbered 0 to 2 in declared order.
 */
using System.Diagnostics.CodeAnalysis;

namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

[SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Non-Standard Object-Mapping")]
public enum TiStatusEnumDto
{
    Healthy,

    Degraded,

    Unhealthy
}
