using Milaro.EReg.Contracts;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Holds one NonFiscalDto until Print is called, so the printer has already been initialised by
/// ERegClient.InitPrinter before anything is sent.
/// </summary>
internal class NonFiscalPrintRunner : IEregPrintRunner
{
    private readonly ERegNonFiscalPrinter _printer;
    private readonly NonFiscalDto _nonFiscal;

    public NonFiscalPrintRunner(NonFiscalDto nonFiscal, ERegNonFiscalPrinter printer)
    {
        _printer = printer;
        _nonFiscal = nonFiscal;
    }

    public Either<EregError, IPrintResult> Print()
    {
        return _printer.Print(_nonFiscal);
    }
}
