/*
 * Prints a pick-up slip as a non-fiscal receipt. The slip has a header with date, operator and
 * pick-up id, one block per article with the amounts already paid and still due, and the totals.
 * It is submitted with printFiscalReceipt, and the token goes to ERegGenericPrinter, which waits
 * for printing and finalizes it.
 */
using Milaro.EReg.Contracts;
using Milaro.EReg.Helpers;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;

namespace Milaro.EReg.Services;

public class ERegPickUpPrinter
{
    private readonly ERegClient _client;
    private readonly WGClient _wgClient;
    private readonly ConfigurationModels.ERegConfiguration _configuration;
    private readonly ERegGenericPrinter _eregGenericPrinter;

    public ERegPickUpPrinter(ERegClient client)
    {
        _client = client;
        _wgClient = _client.WgClient;
        _configuration = client.Configuration;
        _eregGenericPrinter = new ERegGenericPrinter(client);
    }

    public Either<EregError, IPrintResult> Print(PickUpDto pickUp)
    {
        return _eregGenericPrinter.Print(BuildReceipt(pickUp)
            .Bind(_ => ExecutePrint()),
            receiptInfo => new PrintResult
            {
                Token = receiptInfo.Token,
                ZNumber = receiptInfo.ZNumber,
                ReceiptNumber = receiptInfo.Id,
                SerialNumber = receiptInfo.SerialNumber
            }, ERegGenericPrinter.ReceiptFinalizeType.FINALIZE);
    }

    private Either<string, LanguageExt.Unit> BuildReceipt(PickUpDto pickUpDto)
    {
        // Header, articles and totals are sent in this order. The first failing step stops the
        // rest, including endNonFiscalReceipt, and produces a Left.
        return (_wgClient.beginNonFiscalReceipt() && BuildHeader(pickUpDto) && BuildArticleMessages(pickUpDto) &&
                BuildFinalTotal(pickUpDto) && _wgClient.endNonFiscalReceipt()).ToEither($"There was an error with {_configuration.Server} while trying to build the pickUp receipt");
    }

    private bool BuildHeader(PickUpDto pickUpDto)
    {
        return _wgClient.beginNonFiscalLine() &&
               _wgClient.addNonFiscalMessage("Data " + pickUpDto.ReceiptInfo.DateAndTime.ToString("dd/MM/yyyy") + " Ora " +
                                              pickUpDto.ReceiptInfo.DateAndTime.ToString("HH:mm"))&&
               _wgClient.addNonFiscalMessage("OPERATORE " + pickUpDto.UserName + " " + pickUpDto.UserSurname) &&
               _wgClient.addNonFiscalMessage(" ") &&
               _wgClient.addNonFiscalMessage("Sosp.n. " + pickUpDto.PickUpId) &&
               _wgClient.addNonFiscalMessage(" ") &&
               _wgClient.endNonFiscalLine();
    }

    private bool BuildArticleMessages(PickUpDto pickUpDto)
    {
        // All stops at the first article block that fails. With no articles, only the header and
        // totals are printed.
        return pickUpDto.ArticleInfos.All(BuildArticleMessage);
    }

    private bool BuildArticleMessage(ArticleInfo articleInfo)
    {
        return _wgClient.beginNonFiscalLine() &&
                _wgClient.addNonFiscalMessage(articleInfo.Description + " " + articleInfo.MissingQuantity) &&
                _wgClient.addNonFiscalMessage("Acconto " + articleInfo.AmountAlreadyPaid) &&
                _wgClient.addNonFiscalMessage("Saldo " + articleInfo.AmountToBePaid) &&
                _wgClient.addNonFiscalMessage(" ") &&
                _wgClient.endNonFiscalLine();
    }
    
    private bool BuildFinalTotal(PickUpDto pickUpDto)
    {
        return _wgClient.beginNonFiscalLine() &&
               _wgClient.addNonFiscalMessage("Acconto tot: " + pickUpDto.TotalAmountAlreadyPaid) &&
               _wgClient.addNonFiscalMessage("Saldo tot: " + pickUpDto.TotalAmountToBePaid) &&
               _wgClient.endNonFiscalLine();
    }

    private Either<string, string> ExecutePrint()
    {
        var receiptInternalId = string.Empty;

        // receiptInternalId is read after the ref call fills it, and it becomes the token that
        // ERegGenericPrinter polls.
        return (_wgClient.printFiscalReceipt(ref receiptInternalId))
            .ToEither(
                $"There was an error with {_configuration.Server} while trying to print the fiscal receipt",
                receiptInternalId);
    }
}
