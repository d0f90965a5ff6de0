using Milaro.EReg.Contracts;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Holds one PickUpDto until Print is called, so the printer has already been initialised by
/// ERegClient.InitPrinter before anything is sent.
/// </summary>
internal class PickUpPrintRunner : IEregPrintRunner
{
    private readonly ERegPickUpPrinter _printer;
    private readonly PickUpDto _receipt;

    public PickUpPrintRunner(PickUpDto receipt, ERegPickUpPrinter printer)
    {
        _printer = printer;
        _receipt = receipt;
    }

    public Either<EregError, IPrintResult> Print()
    {
        return _printer.Print(_receipt);
    }
}
