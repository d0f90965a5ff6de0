namespace Milaro.EReg.Dto;

/// <summary>
/// Type is cash, creditcard, invoice, credit or giftcard (any other counts as cash); it is mapped
/// to the printer model's payment code.
/// </summary>
public class PaymentDto
{
    public string Type { get; set; }
    public decimal Amount { get; set; }
}
