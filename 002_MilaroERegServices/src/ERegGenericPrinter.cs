/*
 * Provides the shared tail of every print job. Given the submission result, it polls the receipt
 * status until the printer reports it printed, then finalizes it to get the receipt number and
 * maps that into the caller's result. Errors travel as strings through the Either chain and are
 * wrapped in EregError only at the end. It also turns external payment names and VAT rates into
 * the codes configured for the current printer, reading FiscalPrinterName and the config tables
 * from the shared ERegClient.
 */
using System.Configuration;
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Contracts;
using Milaro.EReg.Helpers;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;
using EregError = Milaro.EReg.Models.EregError;

namespace Milaro.EReg.Services;

public class ERegGenericPrinter
{
    public enum ReceiptFinalizeType
    {
        FINALIZE,
        FINALIZEEXTENDED
    }
    
    private readonly ERegClient _client;
    private readonly WGClient _wgClient;
    private readonly ERegConfiguration _configuration;

    public ERegGenericPrinter(ERegClient client)
    {
        _client = client;
        _wgClient = _client.WgClient;
        _configuration = client.Configuration;
    }
    
    public Either<EregError, IPrintResult> Print(Either<string, string> receiptPrinted, Func<ReceiptInfo, IPrintResult> funcReceiptInfoResult, ReceiptFinalizeType receiptFinalizeType)
    {
        // A Left from submission skips polling and finalizing entirely. The mapping function runs
        // only on a finalized ReceiptInfo.
        return receiptPrinted
            .Bind(WaitForPrinting)
            .Bind(token => GetReceiptNumber(token, receiptFinalizeType))
            .Map(funcReceiptInfoResult)
            .MapLeft(errorMessage => new EregError(errorMessage));
    }

    private Either<string, string> WaitForPrinting(string token)
    {
        return Timed.DoWhile<Either<string, ReceiptPrintingInfo>>(
                bodyresult => bodyresult.Right(printingInfo => !printingInfo.Printed).Left(_ => false),
                () =>
                {
                    // Starts with all string fields null; the ref arguments fill them from the
                    // server.
                    var printingInfo = default(ReceiptPrintingInfo);

                    if (!_wgClient.getFiscalReceiptStatus(token, ref printingInfo.StatusCode,
                            ref printingInfo.StatusCodeDescription, ref printingInfo.ErrorCode,
                            ref printingInfo.ErrorDescription))
                    {
                        return
                            $"There was an error with {_configuration.Server} while requesting the fiscal receipt print status";
                    }

                    // Suspension (code 6) is checked before cancellation (code 7). Both end
                    // polling with an error, and the suspended case adds the printer's last error.
                    if (printingInfo.Suspended)
                    {
                        return ReadCompleteError(printingInfo);
                    }
                    
                    if (printingInfo.Cancelled)
                    {
                        return "Printing operation was canceled by the user";
                    }

                    return printingInfo;
                }, _configuration.PrintingTimeout)
            .ToEither($"Printing wait was timed out. Timeout is set to {_configuration.PrintingTimeout}")
            .Bind(whileResult => whileResult.Map(_ => token));
    }

    private string ReadCompleteError(ReceiptPrintingInfo info)
    {
        var error = default(ReceiptPrintingError);
        _wgClient.getLastError(ref error.PrimaryErrCode, ref error.SecondaryErrCode, ref error.ErrorDescription);
        var errorMessage =
            $"Error on printing primary error code:'{error.PrimaryErrCode}' secondary error code:'{error.SecondaryErrCode}' description: {error.ErrorDescription}";
        var printingStatusMessage = $"Status code: '{info.StatusCode}' description:'{info.StatusCodeDescription}'";
        return errorMessage + " " + printingStatusMessage;
    }

    private Either<string, ReceiptInfo> GetReceiptNumber(string token, ReceiptFinalizeType receiptFinalizeType)
    {
        var deviceId = string.Empty;
        
        // The printer id lookup uses the name set by InitPrinter and must succeed before the
        // receipt is finalized.
        return _wgClient
            .getFPrinterId(_client.FiscalPrinterName, ref deviceId)
            .ToEither(
                $"There was an error with {_client.FiscalPrinterName} while trying to get back the fiscal printer id")
            .Bind(_ =>
            {

                var receiptInfo = new ReceiptInfo{Token=token};
                
                // FINALIZE fills only Id, so ZNumber, SerialNumber and Signature keep their
                // initial values. The extended call fills those three as well.
                if (receiptFinalizeType == ReceiptFinalizeType.FINALIZE)
                {
                    return _wgClient.finalizeFiscalReceipt(token, ref receiptInfo.Id).ToEither(
                        $"There was an error with {_configuration.Server} while trying to get back the fiscal receipt number",
                        receiptInfo);
                }
                
                return _wgClient.finalizeFiscalReceiptExtended(token, ref receiptInfo.Id, ref receiptInfo.Signature, ref receiptInfo.ZNumber, ref receiptInfo.SerialNumber).ToEither(
                    $"There was an error with {_configuration.Server} while trying to get back the fiscal receipt number",
                    receiptInfo);
            });
    }

    public string GetPaymentType(string paymentTypeExternalValue)
    {
        var printerName = _client.FiscalPrinterName;
        
        var printerModelConfig = _client.PrinterModelConfigs.PrinterModelConfig.Find(config => config.PrinterModel == printerName);

        if (printerModelConfig != null)
        {
            return GetEregPaymentTypeFromConfiguration(paymentTypeExternalValue, printerModelConfig);
        }
        // Unlike the printing path, a missing model entry is thrown as
        // ConfigurationErrorsException rather than returned as a Left.
        throw new ConfigurationErrorsException("Check for the printer configuration");
    }
    
    
    private static string GetEregPaymentTypeFromConfiguration(string paymentTypeExternalValue, PrinterModelConfig printerModelConfig)
    {
        // Matching ignores case, so "CreditCard" maps to the CreditCard code. Any unknown name
        // falls back to the cash code.
        return paymentTypeExternalValue.ToLower() switch
        {
            "cash" => printerModelConfig.Cash.ToString(),
            "creditcard" => printerModelConfig.CreditCard.ToString(),
            "invoice" => printerModelConfig.Invoice.ToString(),
            "credit" => printerModelConfig.Credit.ToString(),
            "giftcard" => printerModelConfig.GiftCard.ToString(),
            _ => printerModelConfig.Cash.ToString()
        };
    }

    public string GetVatIdFromVatDepartments(decimal vatExternalValue)
    {
        // Decimal equality ignores scale, so 22.00m matches a configured 22m. When nothing
        // matches, the department id defaults to "1".
        var vatDepartment = _client.VatDepartments.VatDepartment.Find(vatDep => vatDep.VatValue == vatExternalValue);
        if (vatDepartment != null)
        {
            return vatDepartment.VatId.ToString();
        }
        else
        {
            return "1";
        }
    }
}

/// <summary>
/// Holds one status reading. Its fields are public so getFiscalReceiptStatus can fill them by ref.
/// </summary>
struct ReceiptPrintingInfo
{
    public string StatusCode;
    public string StatusCodeDescription;

    public string ErrorCode;

    public string ErrorDescription;

    /// <summary>
    /// Status description for a printed receipt = "printed"
    /// </summary>
    public bool Printed => StatusCodeDescription.ToLower() == "printed";

    /// <summary>
    /// Status code to indicate printing suspension 6 = "suspended"
    /// </summary>
    public bool Suspended => StatusCode == "6";

    /// <summary>
    /// Status code to indicate printing cancellation 7 = "cancelled"
    /// </summary>
    public bool Cancelled => StatusCode == "7";
}
