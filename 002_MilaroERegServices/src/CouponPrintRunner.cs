/*
 * Wraps a coupon, its printer and the barcode flag so a later Print call replays them, and returns
 * the printer's result, success or EregError, unchanged.
 */
using Milaro.EReg.Contracts;
using Milaro.EReg.Dto;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

internal class CouponPrintRunner : IEregPrintRunner
{
    private readonly ERegCouponPrinter _printer;
    private readonly CouponDto _coupon;
    private readonly bool _barcodePrinting;

    public CouponPrintRunner(CouponDto coupon, ERegCouponPrinter printer, bool barcodePrinting)
    {
        _printer = printer;
        _coupon = coupon;
        _barcodePrinting = barcodePrinting;
    }
    
    public Either<EregError, IPrintResult> Print()
    {
        return _printer.Print(_coupon, _barcodePrinting);
    }
}
