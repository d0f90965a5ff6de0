namespace Milaro.EReg.Dto;

/// <summary>
/// A storno (refund) of items of an earlier fiscal receipt, named by the numbers that receipt's
/// print result gave back, and how the refund is paid out.
/// </summary>
public class StornoDto
{
    public string ReceiptNumber { get; set; }
    public string ZNumber { get; set; }
    public string SerialNumber { get; set; }
    public DateTime ReceiptDate { get; set; }
    public List<ReceiptItemDto> Items { get; set; } = new();
    public List<PaymentDto> Payments { get; set; } = new();
}
