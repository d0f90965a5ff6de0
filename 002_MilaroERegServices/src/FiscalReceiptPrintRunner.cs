using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Holds one ReceiptDto until Print is called, so the printer has already been initialised by
/// ERegClient.InitPrinter before anything is sent.
/// </summary>
internal class FiscalReceiptPrintRunner : IEregPrintRunner
{
    private readonly ERegPrinter _printer;
    private readonly ReceiptDto _receipt;

    public FiscalReceiptPrintRunner(ReceiptDto receipt, ERegPrinter printer)
    {
        _printer = printer;
        _receipt = receipt;
    }

    public Either<EregError, IPrintResult> Print()
    {
        return _printer.Print(_receipt);
    }
}
