namespace Milaro.Core.Models;

public class DhUrl
{
    /// <summary>
    /// Parsed with Uri, so a relative or malformed string throws.
    /// </summary>
    public DhUrl(string url)
    {
        var uri = new Uri(url);
        Scheme = uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped);
        Hostname = uri.Host;
        Port = uri.Port;
        EndPoint = uri.LocalPath;
    }

    /// <summary>
    /// Port of the URL
    /// </summary>
    public int Port { get; set; }

    /// <summary>
    /// Path of the URL, e.g. https://hub.example/device/hub has endPoint: /device/hub
    /// </summary>
    public string EndPoint { get; set; }

    /// <summary>
    /// In http://hub.example, host = hub.example
    /// </summary>
    public string Hostname { get; set; }

    /// <summary>
    /// In http://hub.example, protocol = "http"
    /// </summary>
    public string Scheme { get; set; }

    public override string ToString() => $"{Scheme}://{Hostname}:{Port}{EndPoint}";
}
