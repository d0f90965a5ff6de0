/*
 * Builds error codes: a fixed generic one, or GEM- plus the numeric HTTP status, so 404 gives
 * GEM-404.
 */
using System.Net;

namespace Milaro.Functionalities.Helpers;

public class ErxErrorCodes
{
    public const string GenericErrorCode = "ERX-999";

    public static string GetHttpBaseErrorCode(HttpStatusCode httpStatusCode)
    {
        return $"GEM-{(int) httpStatusCode}";
    }
}
