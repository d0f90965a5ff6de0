namespace Milaro.EReg.Dto;

/// <summary>
/// VatRate is the rate in percent (e.g. 22); it is mapped to the printer's VAT department.
/// </summary>
public class ReceiptItemDto
{
    public string Description { get; set; }
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal VatRate { get; set; }
}
