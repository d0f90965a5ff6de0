/*
 * Generic is listed first, so default(RouteCategoryEnum) is Generic.
 */
namespace Milaro.Core.Models;

public enum RouteCategoryEnum
{
    Generic,
    FiscalReceiptPrinter,
    FileSystem,
    SmartCardReader,
    Wingesfar,
    ServiceMonitoring
}
