/*
 * Lists the fiscal printers and prints each kind of document on the named printer. Failures are
 * reported as PrinterError rather than EregError.
 */
using Milaro.Core.Models;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Contracts;

public interface IReceiptPrinter
{
    Either<PrinterError, List<DeviceName>> ListPrinters();
    Either<PrinterError, IPrintResult> Print(ReceiptDto receipt, string printerName);
    Either<PrinterError, IPrintResult> Print(StornoDto receipt, string printerName);
    Either<PrinterError, IPrintResult> Print(PickUpDto receipt, string printerName);
    Either<PrinterError, IPrintResult> Print(NonFiscalDto receipt, string printerName);
    Either<PrinterError, IPrintResult> Print(CouponDto coupon, string printerName, bool barcodePrinting);
}
