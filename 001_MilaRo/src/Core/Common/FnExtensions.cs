using System;

namespace Milaro.Core.Common;

public static class FnExtensions
{
    /// <summary>
    /// Passes the value on to the next function, so calls read left to right.
    /// </summary>
    public static TR Then<T, TR>(this T value, Func<T, TR> next) => next(value);
}
