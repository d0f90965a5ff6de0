// Stand-in for the outside authentication (token) server (not the real server): issues
// client-credentials access tokens of three dot-separated base64url parts (header, payload with
// "CustomInfo" and "exp", HMAC-SHA256 signature) and checks the ones it issued.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace DeviceHubServer;

public class Tokens
{
    private readonly IConfiguration _config;
    private readonly byte[] _signingKey;

    public Tokens(IConfiguration config)
    {
        _config = config;
        _signingKey = Encoding.UTF8.GetBytes(config["TokenSigningKey"]);
    }

    public int LifetimeSeconds => _config.GetValue("TokenLifetimeSeconds", 3600);
    public string Scope => _config["Scope"];

    /// <summary>
    /// Reads "Basic base64(ClientId:ClientSecret)" and compares it with the configured pair.
    /// </summary>
    public bool CredentialsMatch(string authorization)
    {
        if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return false;
        string pair;
        try
        {
            pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
        }
        catch (FormatException)
        {
            return false;
        }
        var colon = pair.IndexOf(':');
        return colon > 0 && pair.Substring(0, colon) == _config["ClientId"] && pair.Substring(colon + 1) == _config["ClientSecret"];
    }

    public string Issue()
    {
        var customInfo = new JsonObject();
        foreach (var entry in _config.GetSection("CustomInfo").GetChildren())
            customInfo[entry.Key] = entry.Value;
        customInfo["ClientId"] = _config["ClientId"];

        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var header = new JsonObject { ["alg"] = "HS256", ["typ"] = "JWT" };
        var payload = new JsonObject
        {
            ["sub"] = _config["ClientId"],
            ["scope"] = Scope,
            ["iat"] = now,
            ["exp"] = now + LifetimeSeconds,
            ["CustomInfo"] = customInfo
        };
        var unsigned = Base64Url(Encoding.UTF8.GetBytes(header.ToJsonString())) + "." +
                       Base64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        return unsigned + "." + Sign(unsigned);
    }

    /// <summary>
    /// True for "Bearer token" where the token carries this server's signature and has not expired.
    /// </summary>
    public bool IsValidBearer(string authorization)
    {
        if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return false;
        var parts = authorization.Substring(7).Trim().Split('.');
        if (parts.Length != 3)
            return false;
        var expected = Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1]));
        if (!CryptographicOperations.FixedTimeEquals(expected, Encoding.ASCII.GetBytes(parts[2])))
            return false;
        var payload = JsonNode.Parse(FromBase64Url(parts[1]));
        return payload?["exp"]?.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private string Sign(string unsigned) =>
        Base64Url(HMACSHA256.HashData(_signingKey, Encoding.ASCII.GetBytes(unsigned)));

    private static string Base64Url(byte[] bytes) =>
        Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string text)
    {
        var base64 = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
    }
}
