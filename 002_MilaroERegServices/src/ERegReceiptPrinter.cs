/*
 * Adapts the eReg client chain to IReceiptPrinter: each public call runs Configure, then the
 * client step, then maps the error type. Bind stops at the first Left, so a configuration failure
 * skips printer initialisation and a failed initialisation skips Print. Only the Message text of
 * an EregError is carried into PrinterError.
 */
using Milaro.Core.Models;
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Configures a new eReg client for every call, initialises the named printer and runs the print;
/// eReg errors come back as PrinterError.
/// </summary>
internal class ERegReceiptPrinter : IReceiptPrinter
{
    /// <summary>
    /// These four values are set once in the constructor and passed unchanged to the factory on
    /// every Configure call.
    /// </summary>
    private readonly IEregClientFactory _clientFactory;
    private readonly ERegConfiguration _configuration;
    private readonly PrinterModelConfigs _printerModelConfigs;
    private readonly VatDepartments _vatDepartments;

    public ERegReceiptPrinter(IEregClientFactory clientFactory, ERegConfiguration configuration,
        PrinterModelConfigs printerModelConfigs, VatDepartments vatDepartments)
    {
        _clientFactory = clientFactory;
        _configuration = configuration;
        _printerModelConfigs = printerModelConfigs;
        _vatDepartments = vatDepartments;
    }

    public Either<PrinterError, List<DeviceName>> ListPrinters()
    {
        // Each listed name becomes one DeviceName in the same order; an empty server list gives a
        // Right with an empty list.
        return ToPrinterError(Configure()
            .Bind(client => client.CreatePrintersList())
            .Map(names => names.Select(name => new DeviceName(name.Name)).ToList()));
    }

    public Either<PrinterError, IPrintResult> Print(ReceiptDto receipt, string printerName) =>
        Run(client => client.InitPrinter(receipt, printerName));

    public Either<PrinterError, IPrintResult> Print(StornoDto receipt, string printerName) =>
        Run(client => client.InitPrinter(receipt, printerName));

    public Either<PrinterError, IPrintResult> Print(PickUpDto receipt, string printerName) =>
        Run(client => client.InitPrinter(receipt, printerName));

    public Either<PrinterError, IPrintResult> Print(NonFiscalDto receipt, string printerName) =>
        Run(client => client.InitPrinter(receipt, printerName));

    public Either<PrinterError, IPrintResult> Print(CouponDto coupon, string printerName, bool barcodePrinting) =>
        Run(client => client.InitPrinter(coupon, printerName, barcodePrinting));

    /// <summary>
    /// The lambda picks which InitPrinter overload to call, so all five Print methods share this
    /// one configure, initialise and print chain.
    /// </summary>
    private Either<PrinterError, IPrintResult> Run(Func<IERegClient, Either<EregError, IEregPrintRunner>> initPrinter)
    {
        return ToPrinterError(Configure().Bind(initPrinter).Bind(runner => runner.Print()));
    }

    private Either<EregError, IERegClient> Configure() =>
        _clientFactory.Configure(_configuration, _printerModelConfigs, _vatDepartments);

    /// <summary>
    /// MapLeft changes only the error side; a Right result passes through untouched.
    /// </summary>
    private static Either<PrinterError, T> ToPrinterError<T>(Either<EregError, T> result) =>
        result.MapLeft(error => new PrinterError { Message = error.Message });
}
