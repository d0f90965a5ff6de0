/*
 * Hard checks that mirror Assert but throw a plain Exception carrying msg when the condition
 * fails, stopping the caller instead of logging. Each check reduces to Fail(condition, msg), where
 * condition is what must hold.
 */
using System;

namespace MilaRo.Common.Diagnostics
{
    public static class Verify
    {
        /// <summary>
        /// Fail() with no arguments always throws; a null msg gives the Exception its default
        /// message.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static void Fail(bool condition = false, string msg = null)
        {
            if (!condition)
            {
                throw new Exception(msg);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void Fail(string msg)
        {
            throw new Exception(msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void IsTrue(bool condition, string msg = null)
        {
            Fail(condition, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void IsFalse(bool condition, string msg = null)
        {
            Fail(!condition, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void IsNull(object o, string msg = null)
        {
            Fail(o == null, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void NotNull(object o, string msg = null)
        {
            Fail(o != null, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void IsDefault<T>(T value, string msg = null) where T : struct
        {
            // Compares with the boxed default, so IsDefault(0) and IsDefault(false) pass.
            Fail(value.Equals(default(T)), msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void NotDefault<T>(T value, string msg = null) where T : struct
        {
            Fail(!value.Equals(default(T)), msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void NotEmpty<T>(T[] value, string msg = null)
        {
            // Both a null array and a zero-length one throw.
            Fail(value != null && value.Length > 0, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void NotNE(string value, string msg = null)
        {
            Fail(!string.IsNullOrEmpty(value), msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void NotNEWS(string value, string msg = null)
        {
            // null counts as "", so null, "" and " \t" all throw, while "a" passes.
            Fail((value ?? "").Trim().Length != 0, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void InRange(int value, int lowerBoundInclusive, int upperBoundExclusive, string msg = null)
        {
            // Half-open range: InRange(4, 0, 5) passes and InRange(5, 0, 5) throws.
            Fail(value >= lowerBoundInclusive && value < upperBoundExclusive, msg);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void Equal<T>(T first, T second, string msg = null)
        {
            // Two nulls pass. When just one is null, Fail throws at once, so Equals is never
            // reached on null.
            if (first == null && second == null)
            {
                return;
            }
            if (first == null || second == null)
            {
                Fail(msg);
            }
            if (!first.Equals(second))
            {
                Fail(msg);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void NotEqual<T>(T first, T second, string msg = null)
        {
            // Two nulls throw; exactly one null passes; otherwise equal values throw.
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
