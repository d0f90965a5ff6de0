/*
 * Creates an IReceiptPrinter bound to the eReg settings, printer-model payment codes and VAT
 * departments.
 */
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Models;

namespace Milaro.EReg.Contracts;

public interface IReceiptPrinterFactory
{
    IReceiptPrinter Build(ERegConfiguration configuration, PrinterModelConfigs printerModelConfigs,
        VatDepartments vatDepartments);
}
