/*
 * Data for a pick-up receipt: the earlier receipt's numbers, the customer, the pick-up id, and the
 * amounts per article and in total.
 */
namespace Milaro.EReg.Models;

public class PickUpDto
{
    public ReceiptInfo ReceiptInfo { get; set; }
    public string UserName { get; set; }
    public string UserSurname { get; set; }
    public string PickUpId { get; set; }
    public List<ArticleInfo> ArticleInfos { get; set; } = new();
    public decimal TotalAmountAlreadyPaid { get; set; }
    public decimal TotalAmountToBePaid { get; set; }
}
