namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record FetchErxTokensRequest(Guid WorkstationId, string CardHandle)
{
    /// <summary>
    /// Same Domain as the other connector requests; Function picks the operation.
    /// </summary>
    public static string Domain {get;} = "tiConnector";
    public static string Function {get;} = "fetchTokens";
}
