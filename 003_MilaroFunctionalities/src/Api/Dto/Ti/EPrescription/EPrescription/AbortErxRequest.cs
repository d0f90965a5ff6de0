/*
 * Holds the workstation, prescription id and secret for an abort call; being static, Domain and
 * Function are outside the record's values and equality.
 */
#region

using Newtonsoft.Json;
using Milaro.Functionalities.Services.Ti.TiConnector;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record AbortErxRequest(Guid WorkstationId, string PrescriptionId, string Secret)
{
    public static string Domain { get; } = TiConstants.FunctionDomain;

    public static string Function { get; } = TiConstants.AbortErx;
}
