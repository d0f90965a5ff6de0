namespace Milaro.EReg.Services;

/// <summary>
/// The printer's last error, filled through ref arguments by getLastError.
/// </summary>
struct ReceiptPrintingError
{
    public string PrimaryErrCode;
    public string SecondaryErrCode;
    public string ErrorDescription;
}
