/*
 * Error from the eReg layer; ERegReceiptPrinter copies only its Message into PrinterError.
 */
namespace Milaro.EReg.Models;

public record EregError(string Message);
