using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Prints a storno like a fiscal receipt, but begun with the reference of the original receipt.
/// </summary>
public class ERegStornoPrinter
{
    private readonly ERegPrinter _printer;
    private readonly WGClient _wgClient;

    public ERegStornoPrinter(ERegClient client)
    {
        _printer = new ERegPrinter(client);
        _wgClient = client.WgClient;
    }

    public Either<EregError, IPrintResult> Print(StornoDto storno)
    {
        return _printer.Print(
            () => _wgClient.beginStornoReceipt(storno.ReceiptNumber, storno.ZNumber, storno.SerialNumber,
                storno.ReceiptDate.ToString("dd/MM/yyyy")),
            storno.Items, storno.Payments, "storno receipt");
    }
}
