/*
 * Details of one card: its handle, holder, certificate expiry, Kvnr, card type, ICSSN, terminal
 * and slot, and PIN status. CertificateExpiration and PinStatus are nullable and may be absent.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class CardInformation
{
    public string CardHandle { get; set; }
    public string CardHolder { get; set; }
    public DateTime? CertificateExpiration { get; set; }
    public string Kvnr { get; set; }
    public CardTypeEnum CardType { get; set; }
    public string ICSSN { get; set; }
    public string CardTerminalId { get; set; }
    public string CardTerminalSlotId { get; set; }
    public PinStatusEnum? PinStatus { get; set; }
}
