/*
 * Error value made of a category and a description. Try runs a function and turns any exception it
 * throws into a Left tagged with the given category. ToException maps Update errors to
 * DhUpdateException and every other category to DhException.
 */
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Helpers;
using LanguageExt;
using LanguageExt.Common;
using static LanguageExt.Prelude;

namespace Milaro.Core.Models;

public class Error
{
    public ErrorEnum Type { get; set; }

    public string Description { get; set; }

    public override string ToString() => $"{nameof(Type)}: {Type}, {nameof(Description)}: {Description}";
    public static Error Update(string message) => new() { Description = message, Type = ErrorEnum.Update };

    public static Either<Error, T> Try<T>(Func<T> f, ErrorEnum type)
    {
        // Exceptions thrown by f are captured in the Either instead of propagating to the caller.
        var errorEither = TryExtensions.ToEither(Prelude.Try(f));
        return errorEither.ToError(type);
    }

    public Exception ToException()
      => Type == ErrorEnum.Update ? new DhUpdateException(Description) : new DhException(Description);
}
