/*
 * Printing contract in which the request DTO's type picks one of five Print overloads at compile
 * time, and each overload returns its own response type; Describe and WaitShutdown sit beside
 * them.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto;

namespace Milaro.Functionalities.Api;

public interface IFiscalReceiptPrinter
{
    IRouteDescription Describe(SimpleRouteDescription description);

    PrintFiscalReceiptResponseDto Print(PrintFiscalReceiptDto printReceiptDto);

    PrintStornoReceiptResponseDto Print(PrintStornoReceiptDto printReceiptDto);

    PrintPickUpReceiptResponseDto Print(PrintPickUpReceiptDto printReceiptDto);

    PrintNonFiscalReceiptResponseDto Print(PrintNonFiscalReceiptDto printReceiptDto);

    PrintCouponResponseDto Print(PrintCouponDto printCouponDto);

    void WaitShutdown();
}
