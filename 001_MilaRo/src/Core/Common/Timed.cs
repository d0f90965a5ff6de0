using System;
using System.Diagnostics;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Common;

public static class Timed
{
    public enum Condition
    {
        Do,
        Break
    }

    /// <summary>
    /// Runs the body until the condition says Break, and gives its last result; None when the time
    /// runs out first.
    /// </summary>
    public static Option<T> DoWhile<T>(Func<T, Condition> condition, Func<T> body, int timeoutMillis)
    {
        var watch = Stopwatch.StartNew();
        do
        {
            var result = body();
            if (condition(result) == Condition.Break)
                return Some(result);
        } while (watch.ElapsedMilliseconds < timeoutMillis);

        return None;
    }
}
