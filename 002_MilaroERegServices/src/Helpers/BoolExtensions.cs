using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.EReg.Helpers;

/// <summary>
/// Turns the printer client's bool answers into Either: true is Right, false is the given error.
/// </summary>
public static class BoolExtensions
{
    public static Either<TL, Unit> ToEither<TL>(this bool value, TL error)
    {
        return value.ToEither(error, Unit.Default);
    }

    public static Either<TL, TR> ToEither<TL, TR>(this bool value, TL error, TR right)
    {
        return value ? Right<TL, TR>(right) : Left<TL, TR>(error);
    }
}
