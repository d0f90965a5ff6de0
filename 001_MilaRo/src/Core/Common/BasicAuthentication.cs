/*
 * Builds an HTTP Basic header value by Base64-encoding the UTF-8 bytes of "id:secret"; for
 * example, ("a","b") gives "Basic YTpi".
 */
using System.Text;

namespace Milaro.Core.Common;

public class BasicAuthentication
{
    public static string Of(string clientId, string secret)
    {
        return "Basic " + Base64Convert(clientId, secret);
    }

    private static string Base64Convert(string clientId, string clientSecret)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + clientSecret));
    }
}
