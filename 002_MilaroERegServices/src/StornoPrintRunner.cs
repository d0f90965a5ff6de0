using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Holds one StornoDto until Print is called, so the printer has already been initialised by
/// ERegClient.InitPrinter before anything is sent.
/// </summary>
internal class StornoPrintRunner : IEregPrintRunner
{
    private readonly ERegStornoPrinter _printer;
    private readonly StornoDto _receipt;

    public StornoPrintRunner(StornoDto receipt, ERegStornoPrinter printer)
    {
        _printer = printer;
        _receipt = receipt;
    }

    public Either<EregError, IPrintResult> Print()
    {
        return _printer.Print(_receipt);
    }
}
