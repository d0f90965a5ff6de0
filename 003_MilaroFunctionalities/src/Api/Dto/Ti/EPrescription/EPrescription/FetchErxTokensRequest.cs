/*
 * Request naming a workstation and card handle; static Domain and Function take TiConstants
 * values, outside record equality.
 */
using Milaro.Functionalities.Services.Ti.TiConnector;

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record FetchErxTokensRequest(Guid WorkstationId, string CardHandle)
{
    public static string Domain {get;} = TiConstants.FunctionDomain;
    public static string Function {get;} = TiConstants.FetchTokens;
}
