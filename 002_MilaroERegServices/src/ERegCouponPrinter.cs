/*
 * Prints a discount coupon as a non-fiscal receipt. The body, the code and an optional barcode or
 * QR code are sent line by line to the WGClient, and the receipt is submitted with
 * printFiscalReceipt. The resulting token goes to ERegGenericPrinter, which waits for printing and
 * finalizes the receipt with the plain finalize call.
 */
using System.Globalization;
using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Helpers;
using EReg.Client;
using LanguageExt;
using EregError = Milaro.EReg.Models.EregError;
using PrintResult = Milaro.EReg.Models.PrintResult;

namespace Milaro.EReg.Services;

public class ERegCouponPrinter
{
    private readonly ERegClient _client;
    private readonly WGClient _wgClient;
    private readonly ConfigurationModels.ERegConfiguration _configuration;
    private readonly ERegGenericPrinter _eregGenericPrinter;

    public ERegCouponPrinter(ERegClient client)
    {
        _client = client;
        _wgClient = _client.WgClient;
        _configuration = client.Configuration;
        _eregGenericPrinter = new ERegGenericPrinter(client);
    }

    public Either<EregError, IPrintResult> Print(CouponDto coupon, bool barcodePrinting)
    {
        return _eregGenericPrinter.Print(BuildCoupon(coupon, barcodePrinting)
                .Bind(_ => ExecutePrint()),
            receiptInfo => new PrintResult
            {
                Token = receiptInfo.Token,
                ZNumber = receiptInfo.ZNumber,
                ReceiptNumber = receiptInfo.Id,
                SerialNumber = receiptInfo.SerialNumber
            }, ERegGenericPrinter.ReceiptFinalizeType.FINALIZE);
    }
    
    private Either<string, LanguageExt.Unit> BuildCoupon(CouponDto couponDto, bool barcodePrinting)
    {
        // The && chain stops at the first step that returns false. Later parts and
        // endNonFiscalReceipt are then not sent, and the failure becomes a Left with the server
        // message.
        return (_wgClient.beginNonFiscalReceipt() && BuildCouponBody(couponDto) && BuildCouponCode(couponDto) && BuildCouponUndercode(couponDto, barcodePrinting) &&
               _wgClient.endNonFiscalReceipt()).ToEither($"There was an error with {_configuration.Server} while trying to build the coupon");
    }

    private bool BuildCouponBody(CouponDto couponDto)
    {
        return _wgClient.beginNonFiscalLine() &&
               _wgClient.addNonFiscalMessage(couponDto.slogan) &&
               _wgClient.addNonFiscalMessage("Dal " + couponDto.startDate.ToString("dd/MM/yyyy", DateTimeFormatInfo.InvariantInfo) + " al " +
                                              couponDto.endDate.ToString("dd/MM/yyyy", DateTimeFormatInfo.InvariantInfo)) &&
               _wgClient.addNonFiscalMessage(couponDto.value + " % Sconto") &&
               _wgClient.addNonFiscalMessage("Spesa minima " + couponDto.minimumAmount + " euro") &&
               _wgClient.addNonFiscalMessage(BuildCouponType(couponDto.type)) &&
               _wgClient.addNonFiscalMessage("Beneficiario: " + couponDto.cardNumber) &&
               _wgClient.addNonFiscalMessage(couponDto.customerName + " " + couponDto.customerSurname) &&
               _wgClient.endNonFiscalLine();
    }

    private bool BuildCouponCode(CouponDto couponDto)
    {
        return _wgClient.beginNonFiscalLine() &&
            _wgClient.addNonFiscalMessage("Codice Coupon: " + couponDto.code) &&
            _wgClient.endNonFiscalLine();
    }

    
    /// <summary>
    /// Codes 0, 1, 2 and 4 have labels. Any other code, such as 3, gives an empty string, which is
    /// still sent as a message.
    /// </summary>
    private string BuildCouponType(int couponType)
    {
        return couponType switch
        {
            0 => "COUPON CON % SCONTO",
            1 => "COUPON A VALORE",
            2 => "COUPON INFORMATIVO",
            4 => "COUPON A VALORE MULTIPLO",
            _ => ""
        };
    }

    private bool BuildCouponUndercode(CouponDto couponDto, bool barcodePrinting)
    {
        var result = true;

        // A code starting with "QR:" always gets a QR code, even for type 2 or with barcodes off.
        // Other codes get a barcode only when barcodePrinting is true and the type is not 2;
        // otherwise nothing is added and the result stays true.
        if (couponDto.type != 2 && barcodePrinting && !couponDto.code.StartsWith("QR:"))
            result = result && BuildBarcode(couponDto.code);
        else if (couponDto.code.StartsWith("QR:"))
            result = result && BuildQrcode(couponDto.code);

        return result;
    }

    private bool BuildBarcode(string code)
    {
        if (_wgClient.beginNonFiscalLine())
            return _wgClient.addBarcode(code, 1.ToString(), " ", " ") &&
                   _wgClient.endNonFiscalLine();
        
        return false;
    }
    
    private bool BuildQrcode(string  code)
    {
        var width = 11;
        var height = 1;
        // Width 11 and height 1 are passed as strings. Unlike the barcode, this call is not
        // wrapped in its own begin/end line pair.
        return _wgClient.addBarcodeV2(code, width.ToString(), height.ToString(), " ", " ");
    }

    private Either<string, string> ExecutePrint()
    {
        var receiptInternalId = string.Empty;

        // The receiver is evaluated before the arguments, so receiptInternalId is read after the
        // ref call has filled it, and it becomes the token passed on.
        return (_wgClient.printFiscalReceipt(ref receiptInternalId))
            .ToEither(
                $"There was an error with {_configuration.Server} while trying to print the coupon",
                receiptInternalId);
    }
}
