/*
 * Soft assertions: each check reduces to Fail(condition, msg), and a false condition logs an error
 * with the caller's stack trace instead of throwing. Verify has the same checks but throws.
 */
using System;
using System.Diagnostics;

namespace MilaRo.Common.Diagnostics
{
    public static class Assert
    {
        [DebuggerStepThrough]
        public static void Fail(string msg)
        {
            try
            {
                // Skipping one frame drops this method, so the trace starts at its caller, usually
                // the Fail(bool) overload; true asks for file and line data.
                StackTrace st = new StackTrace(1, true);
                // msg is logged as the category and the stack trace as the text; any error while
                // doing so is swallowed, so an assertion never throws.
                Logger.E(msg, st.ToString());
            }
            catch { }
        }

        /// <summary>
        /// condition is what is expected to hold: true passes and false logs, and a call with no
        /// arguments always logs.
        /// </summary>
        [DebuggerStepThrough]
        public static void Fail(bool condition = false, string msg = null)
        {
            if (!condition)
            {
                Fail(msg);
            }
        }

        [DebuggerStepThrough]
        public static void IsTrue(bool condition, string msg = null)
        {
            Fail(condition, msg);
        }

        [DebuggerStepThrough]
        public static void IsFalse(bool condition, string msg = null)
        {
            Fail(!condition, msg);
        }

        [DebuggerStepThrough]
        public static void IsNull(object o, string msg = null)
        {
            Fail(o == null, msg);
        }

        [DebuggerStepThrough]
        public static void NotNull(object o, string msg = null)
        {
            Fail(o != null, msg);
        }

        [DebuggerStepThrough]
        public static void IsDefault<T>(T value, string msg = null) where T : struct
        {
            // Compares with the boxed default, so IsDefault(0) and IsDefault(Guid.Empty) pass.
            Fail(value.Equals(default(T)), msg);
        }

        [DebuggerStepThrough]
        public static void NotDefault<T>(T value, string msg = null) where T : struct
        {
            Fail(!value.Equals(default(T)), msg);
        }

        [DebuggerStepThrough]
        public static void NotEmpty<T>(T[] value, string msg = null)
        {
            Fail(value != null && value.Length > 0, msg);
        }

        [DebuggerStepThrough]
        public static void NotNE(string value, string msg = null)
        {
            Fail(!string.IsNullOrEmpty(value), msg);
        }

        [DebuggerStepThrough]
        public static void NotNEWS(string value, string msg = null)
        {
            Fail(!string.IsNullOrWhiteSpace(value), msg);
        }

        [DebuggerStepThrough]
        public static void InRange(int value, int lowerBoundInclusive, int upperBoundExclusive, string msg = null)
        {
            // Half-open range: InRange(0, 0, 5) passes and InRange(5, 0, 5) logs.
            Fail(value >= lowerBoundInclusive && value < upperBoundExclusive, msg);
        }

        [DebuggerStepThrough]
        public static void Equal<T>(T first, T second, string msg = null)
        {
            // Two nulls count as equal; one null logs and returns before Equals could be called on
            // null.
            if (first == null && second == null)
            {
                return;
            }
            if (first == null || second == null)
            {
                Fail(msg);
                return;
            }
            if (!first.Equals(second))
            {
                Fail(msg);
            }
        }

        [DebuggerStepThrough]
        public static void NotEqual<T>(T first, T second, string msg = null)
        {
            // Two nulls log, then the next check returns; exactly one null passes.
            if (first == null && second == null)
            {
                Fail(msg);
            }
            if (first == null || second == null)
            {
                return;
            }
            if (first.Equals(second))
            {
                Fail(msg);
            }
        }
    }
}
