/*
 * Converts between erx tokens of the form Task/ID/$accept?ac=CODE and their prescription id and
 * access code. CreateErxToken builds that form, and the private extractor parses it back with a
 * regular expression.
 */
using System.Text.RegularExpressions;
using Milaro.Functionalities.Exceptions;

namespace Milaro.Functionalities.Helpers;

public static class ErxTokenHelper
{
    /// <summary>
    /// The pattern is unanchored and greedy, so any text before Task/ is ignored, and
    /// Task/P1/$accept?ac=K9 yields P1 and K9.
    /// </summary>
    private const string TokenRegex = @"Task\/(?<prescriptionId>.+)\/\$accept\?ac=(?<accessCode>.+)";

    public static (string prescriptionId, string accessCode) ExtractPrescriptionIdAndAccessCodeFromToken(string token)
    {
        if (string.IsNullOrEmpty(token))
            throw new ArgumentException("Token cannot be null or empty.", nameof(token));

        var values = ExtractValuesFromToken(token);

        if (values == null)
            throw new InvalidTokenFormatException("Error while trying to parse the token: " + token);

        return values.Value;
    }

    /// <summary>
    /// Unlike the tuple method, this returns null for a null, empty or non-matching token instead
    /// of throwing.
    /// </summary>
    public static string ExtractPrescriptionIdFromToken(string token)
    {
        var values = ExtractValuesFromToken(token);

        return values?.prescriptionId;
    }

    public static string CreateErxToken(string prescriptionId, string accessCode)
    {
        return "Task/" + prescriptionId + "/$accept?ac=" + accessCode;
    }

    private static (string prescriptionId, string accessCode)? ExtractValuesFromToken(string? token)
    {
        if (String.IsNullOrEmpty(token))
            return null;

        var match = Regex.Match(token, TokenRegex);

        if (!match.Success)
            return null;

        var prescriptionId = match.Groups["prescriptionId"].Value;
        var accessCode = match.Groups["accessCode"].Value;

        return (prescriptionId, accessCode);
    }
}
