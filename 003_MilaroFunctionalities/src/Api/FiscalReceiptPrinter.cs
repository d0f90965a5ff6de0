/*
 * Serves the API's fiscal printing needs. It lists the available printers for a route description
 * and prints fiscal, storno, pick-up, non-fiscal and coupon receipts. Every operation builds a new
 * printer object from the factory, using the ERegConfiguration, printer model configs and VAT
 * departments held in the injected configuration. Print requests go through one shared NamedQueue
 * keyed by printer name. Inside it, DoPrint produces an Either whose error side RunPrint or
 * RunPrintAndAddResults turns into a PrintFiscalReceiptException. WaitShutdown separately polls
 * the ereg client status until it is no longer busy.
 */
using Milaro.Core;
using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Contracts;
using Milaro.Core.Models;
using Milaro.Core.Model;
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.Functionalities.Api.Dto;
using Milaro.Functionalities.Ereg;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Microsoft.Extensions.Logging;
using LanguageExt;
using static Milaro.Core.Common.FnExtensions;

namespace Milaro.Functionalities.Api;

public class FiscalReceiptPrinter : IFiscalReceiptPrinter
{
    private readonly ILogger<FiscalReceiptPrinter> _logger;
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly MilaRoClientConfig _configuration;
    /// <summary>
    /// Shared by all Print overloads. Each call enqueues under its PrinterName, and the object the
    /// queued function returns is cast back to that overload's response type, so each lambda must
    /// return exactly that type.
    /// </summary>
    private readonly NamedQueue<object> _printQueue;
    
    public FiscalReceiptPrinter(
        ILogger<FiscalReceiptPrinter> logger,
        IReceiptPrinterFactory receiptPrinterFactory,
        MilaRoClientConfig configuration)
    {
        _logger = logger;
        _receiptPrinterFactory = receiptPrinterFactory;
        _configuration = configuration;
        _printQueue = new NamedQueue<object>();
    }

    public IRouteDescription Describe(SimpleRouteDescription description)
    {
        // When fiscal printers are disabled, the printer factory is never called and an error
        // description carrying the flag value is returned instead.
        if (!_configuration.UseFiscalPrinters )
        {
            return NotUsingPrinters(description);
        }
        _logger.LogInformation($"received a request to to describe {description.Key}");
        var printers = _receiptPrinterFactory.Build(_configuration.ERegConfiguration, _configuration.PrinterModelConfigs, _configuration.VatDepartments);
        return printers.ListPrinters()
            .Right<IRouteDescription>(
                devicesNames =>
                {
                    // For printers named A and B this logs "The following fiscal printers have
                    // been listed: A, B, " with a trailing separator.
                    _logger.LogInformation(
                        devicesNames.Aggregate("The following fiscal printers have been listed: ",
                            (acc, name) => acc + name.Name + ", "));
                    return new DeviceNamesRouteDescription(description, devicesNames);
                })
            .Left(error =>
            {
                // A listing failure does not throw; it is logged as a warning and returned as a
                // DeviceNamesDescriptionError wrapping the printer error.
                _logger.LogWarning("Can't list fiscal printers name. Reason: " + error.Message);
                return new DeviceNamesDescriptionError(description, error);
            });
    }

    public PrintFiscalReceiptResponseDto Print(PrintFiscalReceiptDto printReceiptDto)
    {
        return (PrintFiscalReceiptResponseDto)_printQueue.Enqueue(printReceiptDto.PrinterName, () =>
        {
            return RunPrint(
                DoPrint(nameof(PrintFiscalReceiptDto), printReceiptDto.PrinterName, printer => printer.Print(printReceiptDto.Receipt, printReceiptDto.PrinterName)),
                result => new PrintFiscalReceiptResponseDto { Result = result });
        });
    }

    public PrintStornoReceiptResponseDto Print(PrintStornoReceiptDto printReceiptDto)
    {
        return (PrintStornoReceiptResponseDto)_printQueue.Enqueue(printReceiptDto.PrinterName, () =>
        {
            return RunPrint(
                DoPrint(nameof(PrintStornoReceiptDto), printReceiptDto.PrinterName, printer => printer.Print(printReceiptDto.Receipt, printReceiptDto.PrinterName)),
                result => new PrintStornoReceiptResponseDto { Result = result });
        });
    }

    public PrintPickUpReceiptResponseDto Print(PrintPickUpReceiptDto printReceiptDto)
    {
        return (PrintPickUpReceiptResponseDto)_printQueue.Enqueue(printReceiptDto.PrinterName, () =>
        {
            // Pick-up responses hold a list of results rather than a single one.
            // RunPrintAndAddResults fills it, and it throws before adding anything if printing
            // fails.
            var responseDto = new PrintPickUpReceiptResponseDto { Result = new List<IPrintResult>() };
            RunPrintAndAddResults(
                DoPrint(nameof(PrintPickUpReceiptDto), printReceiptDto.PrinterName, printer => printer.Print(printReceiptDto.Receipt, printReceiptDto.PrinterName)),
                responseDto.Result);
            return responseDto;
        });
    }

    public PrintNonFiscalReceiptResponseDto Print(PrintNonFiscalReceiptDto printNonFiscalDto)
    {
        return (PrintNonFiscalReceiptResponseDto)_printQueue.Enqueue(printNonFiscalDto.PrinterName, () =>
        {
            return RunPrint(
                DoPrint(nameof(PrintNonFiscalReceiptDto), printNonFiscalDto.PrinterName, printer => printer.Print(printNonFiscalDto.Receipt, printNonFiscalDto.PrinterName)),
                result => new PrintNonFiscalReceiptResponseDto { Result = result });
        });
    }

    public PrintCouponResponseDto Print(PrintCouponDto printCouponDto)
    {
        return (PrintCouponResponseDto)_printQueue.Enqueue(printCouponDto.PrinterName, () =>
        {
            var responseDto = new PrintCouponResponseDto { Result = new List<IPrintResult>() };
            // Coupons print one at a time in list order, each through its own DoPrint call. The
            // first failure throws out of the loop, so later coupons are not printed and the
            // partly filled response is never returned. An empty CouponList yields an empty Result
            // list.
            foreach (var coupon in printCouponDto.CouponList)
            {
                RunPrintAndAddResults(
                    DoPrint(nameof(PrintCouponDto), printCouponDto.PrinterName,
                        printer => printer.Print(coupon, printCouponDto.PrinterName, printCouponDto.barcodePrinting)),
                    responseDto.Result);
            }

            return responseDto;
        });
    }

    public void WaitShutdown()
    {
        var status = new EregClientStatus(_configuration);
        var queryResult = status.GetStatus();
        // The loop continues while a successful status query reports the ereg as busy, re-querying
        // every 500 ms. A failed query (Left) counts as not busy and ends the wait.
        while (queryResult.Map(status => status.EregIsBusy).IfLeft(false))
        {
            Thread.Sleep(500);
            queryResult = status.GetStatus();
        }
    }

    private IRouteDescription NotUsingPrinters(SimpleRouteDescription description)
    {
        // With printers disabled the message reads "Property UseFiscalPrinters = False".
        var message = $"Property {nameof(_configuration.UseFiscalPrinters)} = {_configuration.UseFiscalPrinters}";
        _logger.LogDebug(message);
        return new DeviceNamesDescriptionError(description, new PrinterError{Message = message});
    }

    /// <summary>
    /// Unwraps a print outcome so callers never handle an Either. On success it logs and maps the
    /// result through resultFactory. On error it throws PrintFiscalReceiptException with the
    /// PrinterError message and the error itself.
    /// </summary>
    private T RunPrint<T>(
        Either<PrinterError, IPrintResult> printResult,
        Func<IPrintResult, T> resultFactory)
    {
        return printResult
            .Right(result =>
            {
                _logger.LogDebug($"the receipt was correctly printed. Result is {result}");
                return resultFactory(result);
            })
            .Left(error =>
            {
                throw new PrintFiscalReceiptException(error.Message, error);
            });
    }

    /// <summary>
    /// Follows the same rule as RunPrint, but appends the successful result to resultsList so that
    /// several prints can fill one response.
    /// </summary>
    private void RunPrintAndAddResults(
        Either<PrinterError, IPrintResult> printResult,
        List<IPrintResult> resultsList)
    {
        printResult
            .Right(result =>
            {
                _logger.LogDebug($"the receipt was correctly printed. Result is {result}");
                resultsList.Add(result);
            })
            .Left(error =>
            {
                throw new PrintFiscalReceiptException(error.Message, error);
            });
    }

    /// <summary>
    /// Builds a printer from the current configuration on every call and hands it to print through
    /// Then. The what argument appears only in the log line.
    /// </summary>
    private Either<PrinterError, IPrintResult> DoPrint(
        string what,
        string printerName,
        Func<IReceiptPrinter, Either<PrinterError, IPrintResult>> print)
    {
        _logger.LogInformation("received request to print a " +  what +  " on " + printerName);
        return _receiptPrinterFactory.Build(_configuration.ERegConfiguration, _configuration.PrinterModelConfigs, _configuration.VatDepartments)
            .Then(print);
    }
}
