/*
 * Finds the folder holding an assembly's file, defaulting to this library's own assembly and to an
 * empty string.
 */
using System.Reflection;

namespace Milaro.Core.Common;

public static class AssemblyExtensions
{
    public static string GetDirectory(this Assembly assembly)
    {
        return Path.GetDirectoryName(assembly.Location) ?? string.Empty;
    }
    public static string GetAssemblyPath()
    {
        return GetDirectory(Assembly.GetExecutingAssembly());
    }
}
