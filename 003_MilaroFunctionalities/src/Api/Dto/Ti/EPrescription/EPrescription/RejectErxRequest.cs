/*
 * Request naming workstation, prescription id and secret; static Domain and Function come from
 * TiConstants, not per instance.
 */
using Milaro.Functionalities.Services.Ti.TiConnector;

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record RejectErxRequest(Guid WorkstationId,string PrescriptionId,string Secret)
{
    public static string Domain {get;} = TiConstants.FunctionDomain;
    public static string Function {get;} = TiConstants.RejectErx;
}
