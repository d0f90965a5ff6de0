/*
 * Request body for printing a batch of coupons on a named printer. All three properties are
 * required in the JSON, including the barcode flag, so an omitted false is rejected rather than
 * defaulted.
 */
using Milaro.EReg.Dto;
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto;

public class PrintCouponDto
{
    [JsonRequired] public string PrinterName { get; set; }
    [JsonRequired] public bool barcodePrinting { get; set; }
    [JsonRequired] public CouponDto[] CouponList { get; set; }
    
    protected bool Equals(PrintCouponDto other)
    {
        // CouponList goes through object.Equals, which for arrays means the same array instance,
        // so two requests with separate but identical coupon arrays are not equal.
        return string.Equals(PrinterName, other.PrinterName) && Equals(barcodePrinting, other.barcodePrinting) && Equals(CouponList, other.CouponList);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((PrintCouponDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // barcodePrinting is left out of the hash. This stays consistent, because objects that
            // are equal still share the other two fields.
            return ((PrinterName != null ? PrinterName.GetHashCode() : 0) * 397) ^ (CouponList != null ? CouponList.GetHashCode() : 0);
        }
    }
}
