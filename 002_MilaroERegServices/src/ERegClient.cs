/*
 * Sets up the connection to the EReg server and hands out print runners bound to one printer.
 * Configure builds the WGClient and checks that it can reach the server, and only then returns a
 * client. Each InitPrinter overload initialises the named printer, records it in FiscalPrinterName
 * and wraps the payload in a runner. The printer classes read WgClient, Configuration,
 * FiscalPrinterName and the model and VAT tables from this object, so InitPrinter must succeed
 * before a runner prints. GetStatus queries every listed printer and folds their statuses into
 * one.
 */
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.EReg.Services;

public class ERegClient : IERegClient
{
    public VatDepartments VatDepartments { get; }

    public PrinterModelConfigs PrinterModelConfigs { get; }
    public ERegConfiguration Configuration { get; }

    /// <summary>
    /// Set only by a successful InitPrinter. The printers use it to fetch the printer id and to
    /// pick payment codes, so it is null until then.
    /// </summary>
    public string? FiscalPrinterName { get; private set; }
    public WGClient WgClient { get; }

    private ERegClient(ERegConfiguration config, PrinterModelConfigs printerModelConfigs, VatDepartments vatDepartments,
        WGClient wgClient)
    {
        Configuration = config;
        PrinterModelConfigs = printerModelConfigs;
        VatDepartments = vatDepartments;
        WgClient = wgClient;
    }

    public static Either<EregError, IERegClient> Configure(ERegConfiguration config,
        PrinterModelConfigs printerModelConfigs, VatDepartments vatDepartments)
    {
        // Adds a random suffix from 0 to 999 to the log name, so base "ereg" may give
        // "ereg-417.log".
        var clientWgLogFilename = $"{config.LogFilename}-{new Random().Next(1000)}.log";

        var client =
            new WGClient(config.LogDir, clientWgLogFilename, config.LogLevel, config.StationId);

        // When config returns false the server could not be reached, so no client is built and the
        // caller gets a Left.
        if (client.config(config.Host, config.Port, config.StationId))
            return new ERegClient(config, printerModelConfigs, vatDepartments, client);
    
        return new EregError($"There was an error while trying to get in touch with Ereg Server at {config.Server}");
    }

    public Either<EregError, IEregPrintRunner> InitPrinter(ReceiptDto receipt, string printerName)
    {
        return InitPrinterWithRunner(printerName, () => new FiscalReceiptPrintRunner(receipt, new ERegPrinter(this)));
    }
    
    public Either<EregError, IEregPrintRunner> InitPrinter(StornoDto receipt, string printerName)
    {
        return InitPrinterWithRunner(printerName, () => new StornoPrintRunner(receipt, new ERegStornoPrinter(this)));
    }

    public Either<EregError, IEregPrintRunner> InitPrinter(PickUpDto receipt, string printerName)
    {
        return InitPrinterWithRunner(printerName, () => new PickUpPrintRunner(receipt, new ERegPickUpPrinter(this)));
    }

    public Either<EregError, IEregPrintRunner> InitPrinter(NonFiscalDto nonFiscal, string printerName)
    {
        return InitPrinterWithRunner(printerName,
            () => new NonFiscalPrintRunner(nonFiscal, new ERegNonFiscalPrinter(this)));
    }
    
    public Either<EregError, IEregPrintRunner> InitPrinter(CouponDto coupon, string printerName, bool barcodePrinting)
    {
        return InitPrinterWithRunner(printerName,
            () => new CouponPrintRunner(coupon, new ERegCouponPrinter(this), barcodePrinting));
    }

    /// <summary>
    /// The factory runs only after init succeeds, so no runner or printer object is created for a
    /// printer that failed to initialise.
    /// </summary>
    private Either<EregError, IEregPrintRunner> InitPrinterWithRunner(string printerName, Func<IEregPrintRunner> printRunnerFactory)
    {
        if (WgClient.init(Configuration.Host, Configuration.Port, printerName))
        {
            FiscalPrinterName = printerName;
            return Right(printRunnerFactory());
        }
        return EregError(printerName);
    }

    public Either<EregError, List<PrinterName>> CreatePrintersList()
    {
        var printers = new PrintersList(this);

        return printers.List();
    }

    public Either<EregError, IEregStatus> GetStatus()
    {
        // Sequence folds the per-printer results into one Either. Any printer whose status cannot
        // be read or parsed makes the whole call a Left.
        return CreatePrintersList()
            .Bind(printers => printers.Select(GetPrinterStatus).Sequence())
            .Map(ParseStatuses);
    }

    private IEregStatus ParseStatuses(IEnumerable<IEregStatus> printersStatuses)
    {
        // Distinct relies on the statuses' equality. A single distinct status is returned as is,
        // while several, or none when the list is empty, yield a MixedEregStatus.
        var distinctPrinterStatuses = printersStatuses.Distinct().ToArray();
        return distinctPrinterStatuses.Length == 1 ? distinctPrinterStatuses[0] : new MixedEregStatus(distinctPrinterStatuses);
    }

    private Either<EregError, IEregStatus> GetPrinterStatus(PrinterName printerName)
    {
        var statusValue = string.Empty;
        if (WgClient.getFPrinterStatus(printerName.Name, ref statusValue))
        {
            return EregStatus.Of(printerName.Name, statusValue)
                .MapLeft(unknownStatusValue => new EregError($"Unknown status {unknownStatusValue} for printer {printerName.Name}"));
        }
            
        return EregError(printerName.Name);
    }
    
    private EregError EregError(string printerName) =>
            new($"There was an error while trying to get in touch with printer {printerName} at Ereg Server {Configuration.Server}. Is the printer name right?");

    public static Either<EregError, IERegClient> Default()
    {
        return Configure(new ERegConfiguration(), new PrinterModelConfigs(), new VatDepartments());
    }
}
