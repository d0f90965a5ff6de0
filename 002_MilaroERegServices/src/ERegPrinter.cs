using System.Globalization;
using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Helpers;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// Prints a fiscal sale: one fiscal line per item in the VAT department of its rate, then the
/// payments in the printer model's payment codes, finalized with FINALIZEEXTENDED so the signature,
/// Z number and serial number come back too.
/// </summary>
public class ERegPrinter
{
    private readonly WGClient _wgClient;
    private readonly ConfigurationModels.ERegConfiguration _configuration;
    private readonly ERegGenericPrinter _eregGenericPrinter;

    public ERegPrinter(ERegClient client)
    {
        _wgClient = client.WgClient;
        _configuration = client.Configuration;
        _eregGenericPrinter = new ERegGenericPrinter(client);
    }

    public Either<EregError, IPrintResult> Print(ReceiptDto receipt)
    {
        return Print(_wgClient.beginFiscalReceipt, receipt.Items, receipt.Payments, "fiscal receipt");
    }

    /// <summary>
    /// Shared with the storno printer, which begins its receipt differently.
    /// </summary>
    internal Either<EregError, IPrintResult> Print(Func<bool> beginReceipt, List<ReceiptItemDto> items,
        List<PaymentDto> payments, string what)
    {
        return _eregGenericPrinter.Print(BuildReceipt(beginReceipt, items, payments, what)
                .Bind(_ => ExecutePrint(what)),
            receiptInfo => new PrintResult
            {
                Token = receiptInfo.Token,
                ZNumber = receiptInfo.ZNumber,
                ReceiptNumber = receiptInfo.Id,
                SerialNumber = receiptInfo.SerialNumber
            }, ERegGenericPrinter.ReceiptFinalizeType.FINALIZEEXTENDED);
    }

    private Either<string, LanguageExt.Unit> BuildReceipt(Func<bool> beginReceipt, List<ReceiptItemDto> items,
        List<PaymentDto> payments, string what)
    {
        // The && chain stops at the first failed call, so the receipt is not ended after an error.
        return (beginReceipt() && items.All(BuildItem) && payments.All(BuildPayment) && _wgClient.endFiscalReceipt())
            .ToEither($"There was an error with {_configuration.Server} while trying to build the {what}");
    }

    private bool BuildItem(ReceiptItemDto item)
    {
        return _wgClient.addFiscalItem(item.Description, Amount(item.Quantity), Amount(item.UnitPrice),
            _eregGenericPrinter.GetVatIdFromVatDepartments(item.VatRate));
    }

    private bool BuildPayment(PaymentDto payment)
    {
        return _wgClient.addPayment(_eregGenericPrinter.GetPaymentType(payment.Type), Amount(payment.Amount));
    }

    private static string Amount(decimal value) => value.ToString(CultureInfo.InvariantCulture);

    private Either<string, string> ExecutePrint(string what)
    {
        // Filled by printFiscalReceipt and later used as the token for the status polling.
        var receiptInternalId = string.Empty;

        return (_wgClient.printFiscalReceipt(ref receiptInternalId))
            .ToEither(
                $"There was an error with {_configuration.Server} while trying to print the {what}",
                receiptInternalId);
    }
}
