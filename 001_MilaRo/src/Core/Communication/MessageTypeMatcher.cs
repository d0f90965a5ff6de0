using System.Text.RegularExpressions;

namespace MilaRo.Core.Communication;

/// <summary>
/// Tells whether a transport text carries the given message type in its Type field, without
/// parsing the whole text.
/// </summary>
public static class MessageTypeMatcher
{
    public static bool Match(DhMessageTypeEnum messageType, string text) =>
        text != null && Regex.IsMatch(text, $"\"Type\"\\s*:\\s*\"{messageType}\"", RegexOptions.IgnoreCase);
}
