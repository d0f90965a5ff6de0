/*
 * Exception built on DhException that also carries a PrinterError, exposed as Error, beside the
 * message.
 */
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Models;

namespace Milaro.Functionalities.Exceptions;

public class PrintFiscalReceiptException : DhException
{
    public PrinterError Error { get; }

    public PrintFiscalReceiptException(string message, PrinterError error) : base(message)
    {
        Error = error;
    }
}
