/*
 * Configured eReg client. Each InitPrinter overload prepares the named printer for one kind of
 * document and returns a runner whose Print sends it; failures come back as EregError.
 */
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using Milaro.EReg.Services;
using LanguageExt;

namespace Milaro.EReg.Contracts;

public interface IERegClient
{
    Either<EregError, IEregPrintRunner> InitPrinter(ReceiptDto receipt, string printerName);
    Either<EregError, IEregPrintRunner> InitPrinter(StornoDto receipt, string printerName);
    Either<EregError, IEregPrintRunner> InitPrinter(PickUpDto receipt, string printerName);
    Either<EregError, IEregPrintRunner> InitPrinter(NonFiscalDto nonFiscal, string printerName);
    Either<EregError, IEregPrintRunner> InitPrinter(CouponDto coupon, string printerName, bool barcodePrinting);
    Either<EregError, List<PrinterName>> CreatePrintersList();
    Either<EregError, IEregStatus> GetStatus();
}
