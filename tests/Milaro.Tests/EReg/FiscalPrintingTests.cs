/*
 * Runs each print job kind (fiscal, storno, pick-up, non-fiscal and coupon) and the route
 * description through one FiscalReceiptPrinter. It then checks what reached the printer by reading
 * the journal back. The constructor fills the shared client configuration with payment-type
 * numbers, VAT departments and the address of a loopback listener. That gives every job its
 * printer settings and a server port that accepts connections. Journal() returns receipts in print
 * order, so a later job in a test is found at a higher index. Each test starts from an empty
 * journal, and its first receipt is number 1.
 */
using System.Net;
using System.Net.Sockets;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using Milaro.EReg.Services;
using Milaro.Functionalities.Api;
using Milaro.Functionalities.Api.Dto;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Milaro.Tests.EReg;

/// <summary>
/// The print jobs through FiscalReceiptPrinter as the container builds it (ERegReceiptPrinterFactory
/// and the client configuration), against the printer-library stand-in, which writes each printed
/// receipt to its journal under the eReg LogDir. Each test gets its own eReg server port and LogDir.
/// </summary>
public class FiscalPrintingTests : IDisposable
{
    private const string Printer = "SimReg1400";
    /// <summary>
    /// Port 0 lets the system pick a free port, and the constructor reads the chosen one back from
    /// LocalEndpoint. Once started, the listener completes TCP connects even though nothing calls
    /// Accept, and the jobs below succeed with that alone.
    /// </summary>
    private readonly TcpListener _eregServer = new(IPAddress.Loopback, 0);
    /// <summary>
    /// A fresh temporary folder for each test instance; Dispose deletes it together with everything
    /// the printer wrote into it.
    /// </summary>
    private readonly string _logDir = Directory.CreateTempSubdirectory("milaro-ereg-").FullName;
    /// <summary>
    /// The printer keeps this same object, so a change made after construction, as in the
    /// description test, is seen by its next call.
    /// </summary>
    private readonly MilaRoClientConfig _config = new();
    private readonly FiscalReceiptPrinter _printer;

    public FiscalPrintingTests()
    {
        _eregServer.Start();
        _config.ERegConfiguration.Host = "127.0.0.1";
        // The port is stored as a string, so the number the system picked is converted here.
        _config.ERegConfiguration.Port = ((IPEndPoint)_eregServer.LocalEndpoint).Port.ToString();
        // The station id reappears in the printed serial number, which is the printer name
        // followed by -7.
        _config.ERegConfiguration.StationId = "7";
        _config.ERegConfiguration.LogDir = _logDir;
        _config.ERegConfiguration.PrintingTimeout = 5000;
        // Maps payment type names to printer payment numbers; in the fiscal test the payment
        // "cash" prints as type 1, so the lookup ignores case.
        _config.PrinterModelConfigs.PrinterModelConfig.Add(new PrinterModelConfig
            { PrinterModel = Printer, Cash = 1, CreditCard = 2, Invoice = 3, Credit = 4, GiftCard = 5 });
        // VAT rates map to department ids: an item with VatRate 10 prints as "VAT dep. 2", and one
        // with 22 prints as "VAT dep. 1".
        _config.VatDepartments.VatDepartment.Add(new VatDepartment { VatValue = 22, VatId = 1 });
        _config.VatDepartments.VatDepartment.Add(new VatDepartment { VatValue = 10, VatId = 2 });
        // NullLogger discards the printer's log output, so the assertions rest only on returned
        // results and the journal.
        _printer = new FiscalReceiptPrinter(NullLogger<FiscalReceiptPrinter>.Instance, new ERegReceiptPrinterFactory(), _config);
    }

    public void Dispose()
    {
        // Stop frees the port, and the recursive delete removes the journal and anything else
        // written under the log folder.
        _eregServer.Stop();
        Directory.Delete(_logDir, true);
    }

    /// <summary>
    /// The journal's receipts, each as its lines without the header and signature lines.
    /// </summary>
    private List<string[]> Journal() =>
        File.ReadAllText(Path.Combine(_logDir, Printer + ".journal"))
            .Split("=== ", StringSplitOptions.RemoveEmptyEntries)
            .Select(block => block.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
                .Skip(1).Where(line => !line.StartsWith("SIGNATURE")).ToArray())
            .ToList();

    [Fact]
    public void A_fiscal_receipt_prints_its_items_in_their_VAT_departments_and_a_storno_refers_to_it()
    {
        // Two items, 2 x 3.50 = 7.00 and 1 x 5.25 = 5.25, give a total of 12.25; the payments add
        // up to 15, so 2.75 is printed as change.
        var sale = new ReceiptDto
        {
            Items =
            {
                new ReceiptItemDto { Description = "Syrup", Quantity = 2, UnitPrice = 3.5m, VatRate = 10 },
                new ReceiptItemDto { Description = "Cream", Quantity = 1, UnitPrice = 5.25m, VatRate = 22 }
            },
            Payments = { new PaymentDto { Type = "CreditCard", Amount = 10 }, new PaymentDto { Type = "cash", Amount = 5 } }
        };

        // The receipt, Z and serial numbers returned here are what the storno below uses to refer
        // back to this receipt.
        var fiscal = (PrintResult)_printer.Print(new PrintFiscalReceiptDto { PrinterName = Printer, Receipt = sale }).Result;

        // This is the first receipt of the test, so the receipt and Z numbers are both 1; the
        // serial joins the printer name and the station id.
        Assert.Equal(("1", "1", "SimReg1400-7"), (fiscal.ReceiptNumber, fiscal.ZNumber, fiscal.SerialNumber));
        Assert.Equal(new[]
        {
            "FISCAL RECEIPT",
            "Syrup  2.00 x 3.50 = 7.00  VAT dep. 2",
            "Cream  1.00 x 5.25 = 5.25  VAT dep. 1",
            "PAYMENT type 2  10.00",
            "PAYMENT type 1  5.00",
            "TOTAL 12.25",
            "CHANGE 2.75"
        }, Journal()[0]);

        // The storno reverses only the second item and pays it back on the gift card type, which
        // the configuration maps to payment number 5.
        var storno = (PrintResult)_printer.Print(new PrintStornoReceiptDto
        {
            PrinterName = Printer,
            Receipt = new StornoDto
            {
                ReceiptNumber = fiscal.ReceiptNumber, ZNumber = fiscal.ZNumber, SerialNumber = fiscal.SerialNumber,
                ReceiptDate = new DateTime(2024, 5, 6),
                Items = { sale.Items[1] },
                Payments = { new PaymentDto { Type = "GiftCard", Amount = 5.25m } }
            }
        }).Result;

        // Receipt numbers keep counting across receipt kinds, so the storno is number 2, while the
        // Z number stays 1.
        Assert.Equal(("2", "1"), (storno.ReceiptNumber, storno.ZNumber));
        // The header names the referenced receipt as receipt-Z number, its date in day/month/year
        // form and the serial; the exact payment leaves zero change.
        Assert.Equal(new[]
        {
            "STORNO OF RECEIPT 1-1 OF 06/05/2024 PRINTER SimReg1400-7",
            "Cream  1.00 x 5.25 = 5.25  VAT dep. 1",
            "PAYMENT type 5  5.25",
            "TOTAL 5.25",
            "CHANGE 0.00"
        }, Journal()[1]);
    }

    [Fact]
    public void A_pick_up_slip_prints_header_articles_and_totals()
    {
        var response = _printer.Print(new PrintPickUpReceiptDto
        {
            PrinterName = Printer,
            Receipt = new PickUpDto
            {
                ReceiptInfo = new ReceiptInfo { DateAndTime = new DateTime(2024, 5, 6, 9, 30, 0) },
                UserName = "Anna", UserSurname = "Rossi", PickUpId = "P-17",
                ArticleInfos = { new ArticleInfo { Description = "Syrup", MissingQuantity = 2, AmountAlreadyPaid = 4, AmountToBePaid = 6 } },
                TotalAmountAlreadyPaid = 4, TotalAmountToBePaid = 6
            }
        });

        // This job answers a collection of results; Assert.Single checks that it holds exactly one
        // and returns it.
        var result = (PrintResult)Assert.Single(response.Result);
        Assert.Equal("1", result.ReceiptNumber);
        // A non-fiscal slip gets a receipt number but no Z number.
        Assert.Null(result.ZNumber);
        // Lines holding a single space are spacer lines; they survive Journal() because
        // RemoveEmptyEntries drops only empty strings.
        Assert.Equal(new[]
        {
            "NON FISCAL RECEIPT", "Data 06/05/2024 Ora 09:30", "OPERATORE Anna Rossi", " ", "Sosp.n. P-17", " ",
            "Syrup 2", "Acconto 4", "Saldo 6", " ", "Acconto tot: 4", "Saldo tot: 6"
        }, Journal()[0]);
    }

    [Fact]
    public void A_non_fiscal_receipt_prints_each_comment_as_a_line()
    {
        var response = _printer.Print(new PrintNonFiscalReceiptDto
            { PrinterName = Printer, Receipt = new NonFiscalDto { comments = { "Thank you", "See you soon" } } });

        // Each comment becomes one journal line, in order, after the non-fiscal header.
        Assert.Equal("1", ((PrintResult)response.Result).ReceiptNumber);
        Assert.Equal(new[] { "NON FISCAL RECEIPT", "Thank you", "See you soon" }, Journal()[0]);
    }

    [Fact]
    public void Coupons_print_one_receipt_each_with_a_barcode_or_a_QR_code()
    {
        // Local builder for the two coupons, which differ only in type and code.
        CouponDto Coupon(int type, string code) => new()
        {
            slogan = "Spring", startDate = new DateTime(2024, 5, 1), endDate = new DateTime(2024, 5, 31), value = 10,
            minimumAmount = 30, type = type, cardNumber = "C-9", customerName = "Anna", customerSurname = "Rossi", code = code
        };

        // With barcodePrinting set, each coupon ends with its code printed as a symbol: type 1
        // gives a barcode line and type 2 a QR code line.
        var response = _printer.Print(new PrintCouponDto
            { PrinterName = Printer, barcodePrinting = true, CouponList = new[] { Coupon(1, "123456"), Coupon(2, "QR:abc") } });

        // One result per coupon, numbered in list order.
        Assert.Equal(new[] { "1", "2" }, response.Result.Select(result => ((PrintResult)result).ReceiptNumber));
        var journal = Journal();
        Assert.Equal(new[]
        {
            "NON FISCAL RECEIPT", "Spring", "Dal 01/05/2024 al 31/05/2024", "10 % Sconto", "Spesa minima 30 euro",
            "COUPON A VALORE", "Beneficiario: C-9", "Anna Rossi", "Codice Coupon: 123456", "[BARCODE type 1] 123456"
        }, journal[0]);
        // Type 2 prints the informative coupon heading in place of the value-coupon heading that
        // type 1 prints.
        Assert.Contains("COUPON INFORMATIVO", journal[1]);
        Assert.Equal("[QRCODE 11x1] QR:abc", journal[1].Last());
    }

    [Fact]
    public void The_description_lists_the_servers_printers_unless_fiscal_printers_are_off()
    {
        // With fiscal printers on, the description lists the configured printer models by name.
        var description = Assert.IsType<DeviceNamesRouteDescription>(_printer.Describe(new SimpleRouteDescription()));
        Assert.Equal(new[] { Printer }, description.DeviceNames.Select(name => name.Name));

        // The same printer object reads the changed flag on its next call and answers with an
        // error description.
        _config.UseFiscalPrinters = false;
        Assert.IsType<DeviceNamesDescriptionError>(_printer.Describe(new SimpleRouteDescription()));
    }

    [Fact]
    public void An_unknown_printer_or_an_unreachable_server_fails_the_job_and_prints_nothing()
    {
        // Print throws synchronously for both failures, so Assert.Throws catches the exception
        // without awaiting anything.
        var receipt = new NonFiscalDto { comments = { "x" } };

        var unknown = Assert.Throws<PrintFiscalReceiptException>(() =>
            _printer.Print(new PrintNonFiscalReceiptDto { PrinterName = "Nope", Receipt = receipt }));
        // An unknown printer name fails the job with an error that names the requested printer.
        Assert.Contains("printer Nope", unknown.Error.Message);

        // Stopping the listener makes the configured port refuse connections, so the next job
        // cannot reach the server.
        _eregServer.Stop();
        var unreachable = Assert.Throws<PrintFiscalReceiptException>(() =>
            _printer.Print(new PrintNonFiscalReceiptDto { PrinterName = Printer, Receipt = receipt }));
        // For the server failure, the host and port appear in the exception's own message rather
        // than in its Error.
        Assert.Contains($"Ereg Server at 127.0.0.1:{_config.ERegConfiguration.Port}", unreachable.Message);
        // No journal file exists afterwards, so neither failing job printed anything.
        Assert.False(File.Exists(Path.Combine(_logDir, Printer + ".journal")));
    }
}
