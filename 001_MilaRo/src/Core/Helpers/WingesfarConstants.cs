/*
 * Holds a function domain name and an export function name as compile-time constants.
 */
namespace Milaro.Core.Helpers
{
    public static class WingesfarConstants
    {
        public const string FunctionDomain = "wingesfar";
        public const string ExportFunction = "export";
    }
}
