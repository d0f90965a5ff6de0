/*
 * Holds the workstation and token for an accept call; the static Domain and Function name its
 * target and are outside record equality.
 */
#region

using Newtonsoft.Json;
using Milaro.Functionalities.Services.Ti.TiConnector;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record AcceptErxRequest(Guid WorkstationId, string Token)
{
    public static string Domain { get; } = TiConstants.FunctionDomain;

    public static string Function { get; } = TiConstants.AcceptErx;
}
