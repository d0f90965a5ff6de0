/*
 * Prints a list of free-text comments as a non-fiscal receipt, with one line block per comment. It
 * then submits the receipt and lets ERegGenericPrinter wait for it and finalize it with the plain
 * finalize call.
 */
using Milaro.EReg.Contracts;
using Milaro.EReg.Helpers;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;

namespace Milaro.EReg.Services;

public class ERegNonFiscalPrinter
{
    private readonly ERegClient _client;
    private readonly WGClient _wgClient;
    private readonly ConfigurationModels.ERegConfiguration _configuration;
    private readonly ERegGenericPrinter _eregGenericPrinter;

    public ERegNonFiscalPrinter(ERegClient client)
    {
        _client = client;
        _wgClient = _client.WgClient;
        _configuration = client.Configuration;
        _eregGenericPrinter = new ERegGenericPrinter(client);
    }

    public Either<EregError, IPrintResult> Print(NonFiscalDto nonFiscalDto)
    {
        return _eregGenericPrinter.Print(BuildReceipt(nonFiscalDto)
                .Bind(_ => ExecutePrint()),
            receiptInfo =>
                new PrintResult
                {
                    Token = receiptInfo.Token,
                    ZNumber = receiptInfo.ZNumber,
                    ReceiptNumber = receiptInfo.Id,
                    SerialNumber = receiptInfo.SerialNumber
                }, ERegGenericPrinter.ReceiptFinalizeType.FINALIZE);
    }
    
    private Either<string, LanguageExt.Unit> BuildReceipt(NonFiscalDto nonFiscalDto)
    {
        // Any failing step stops the chain, skips endNonFiscalReceipt and yields a Left with the
        // server message.
        return (_wgClient.beginNonFiscalReceipt() && BuildNonFiscalMessages(nonFiscalDto) && _wgClient.endNonFiscalReceipt()).ToEither($"There was an error with {_configuration.Server} while trying to build the non fiscal receipt");
    }

    private bool BuildNonFiscalMessages(NonFiscalDto nonFiscalDto)
    {
        // All stops at the first comment that fails. An empty list succeeds and gives a receipt
        // with no lines.
        return nonFiscalDto.comments.All(BuildNonFiscalMessage);
    }

    private bool BuildNonFiscalMessage(string message)
    {
        return _wgClient.beginNonFiscalLine() && _wgClient.addNonFiscalMessage(message) &&
               _wgClient.endNonFiscalLine();
    }

    private Either<string, string> ExecutePrint()
    {
        var receiptInternalId = string.Empty;

        // The receiver is evaluated before the arguments, so the id is read after the ref call
        // fills it. It becomes the token to poll.
        return (_wgClient.printFiscalReceipt(ref receiptInternalId))
            .ToEither(
                $"There was an error with {_configuration.Server} while trying to print the fiscal receipt",
                receiptInternalId);
    }
}
