namespace Milaro.EReg.Dto;

/// <summary>
/// One coupon as the server sends it; type 0 percent, 1 value, 2 informative, 4 multiple value.
/// </summary>
public class CouponDto
{
    public string slogan { get; set; }
    public DateTime startDate { get; set; }
    public DateTime endDate { get; set; }
    public decimal value { get; set; }
    public decimal minimumAmount { get; set; }
    public int type { get; set; }
    public string cardNumber { get; set; }
    public string customerName { get; set; }
    public string customerSurname { get; set; }
    public string code { get; set; }
}
