/*
 * A prepared print job; Print sends it and returns a result or EregError.
 */
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Contracts;

public interface IEregPrintRunner
{
    Either<EregError, IPrintResult> Print();
}
