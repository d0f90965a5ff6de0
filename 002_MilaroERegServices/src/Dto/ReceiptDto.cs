namespace Milaro.EReg.Dto;

/// <summary>
/// A fiscal sale: the sold items and how they were paid.
/// </summary>
public class ReceiptDto
{
    public List<ReceiptItemDto> Items { get; set; } = new();
    public List<PaymentDto> Payments { get; set; } = new();
}
