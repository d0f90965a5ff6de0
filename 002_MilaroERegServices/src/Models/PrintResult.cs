using Milaro.EReg.Contracts;

namespace Milaro.EReg.Models;

/// <summary>
/// Numbers the printer gave back for one printed receipt; ZNumber and SerialNumber stay null when
/// the receipt was finalized with FINALIZE.
/// </summary>
public record PrintResult : IPrintResult
{
    public string Token { get; set; }
    public string ZNumber { get; set; }
    public string ReceiptNumber { get; set; }
    public string SerialNumber { get; set; }
}
