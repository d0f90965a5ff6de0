/*
 * Wires ERegReceiptPrinter to a new EregClientFactory; the settings given to Build are kept and
 * reused on every later print call.
 */
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Contracts;
using Milaro.EReg.Models;

namespace Milaro.EReg.Services;

public class ERegReceiptPrinterFactory : IReceiptPrinterFactory
{
    public IReceiptPrinter Build(ERegConfiguration configuration, PrinterModelConfigs printerModelConfigs,
        VatDepartments vatDepartments)
    {
        return new ERegReceiptPrinter(new EregClientFactory(), configuration, printerModelConfigs, vatDepartments);
    }
}
