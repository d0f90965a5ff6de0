/*
 * Carries a printer error message as a settable string.
 */
namespace Milaro.Core.Models;

public class PrinterError
{
    public string Message { get; set; }
}
