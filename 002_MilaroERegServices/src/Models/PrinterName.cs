/*
 * A fiscal printer name as the eReg server lists it.
 */
namespace Milaro.EReg.Models;

public record PrinterName(string Name);
