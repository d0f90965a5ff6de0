/*
 * One article line of a pick-up receipt, with its missing quantity, the amount already paid and
 * the amount still due.
 */
namespace Milaro.EReg.Models;

public class ArticleInfo
{
    public string Description { get; set; }
    public decimal MissingQuantity { get; set; }
    public decimal AmountAlreadyPaid { get; set; }
    public decimal AmountToBePaid { get; set; }
}
