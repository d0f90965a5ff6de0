/*
 * Request body for printing a storno receipt on a named printer. Newtonsoft.Json demands both
 * properties, and equality uses ordinal name comparison plus the receipt type's own Equals.
 */
using Milaro.EReg.Dto;
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto;

public class PrintStornoReceiptDto
{
    [JsonRequired] public string PrinterName { get; set; }
    [JsonRequired] public StornoDto Receipt { get; set; }
    
    protected bool Equals(PrintStornoReceiptDto other)
    {
        return string.Equals(PrinterName, other.PrinterName) && Equals(Receipt, other.Receipt);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((PrintStornoReceiptDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Hash uses the same 397-multiply-and-XOR pattern, wrapping on overflow and using 0
            // for nulls.
            return ((PrinterName != null ? PrinterName.GetHashCode() : 0) * 397) ^ (Receipt != null ? Receipt.GetHashCode() : 0);
        }
    }
}
