namespace Milaro.EReg.Models;

/// <summary>
/// Fields, not properties, because the printer client fills them through ref arguments.
/// </summary>
public class ReceiptInfo
{
    public string Id;
    public string Signature;
    public string ZNumber;
    public string SerialNumber;
    public string Token;
    public DateTime DateAndTime;
}
