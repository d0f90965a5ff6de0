using LanguageExt;
using CoreTimed = Milaro.Core.Common.Timed;

namespace Milaro.EReg.Helpers;

public static class Timed
{
    /// <summary>
    /// Runs the body while the condition holds for its result and gives the first result for which
    /// it does not; None when the time runs out first.
    /// </summary>
    public static Option<T> DoWhile<T>(Func<T, bool> condition, Func<T> body, int timeoutMillis)
    {
        return CoreTimed.DoWhile(result => condition(result) ? CoreTimed.Condition.Do : CoreTimed.Condition.Break,
            body, timeoutMillis);
    }
}
