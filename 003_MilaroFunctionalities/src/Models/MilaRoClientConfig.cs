/*
 * Holds the client's whole configuration with defaults, builds its WebSocket and HTTP server URLs
 * from one host, port and scheme, and serializes itself to JSON. The host, port and WebSocket
 * scheme live in private fields that the ServerUrl and ServerPort setters keep in step.
 * WebSocketEndPoint and HttpEndPoint are rebuilt from those fields on each read. MergeWithToken
 * fills in tenant data missing from the configuration and records the token value.
 */
using System.Text.Json;
using Milaro.Core.TorleNix;
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Models;
using Milaro.Core.Helpers;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Models;
using Milaro.Functionalities.Models.TiConnector;

namespace Milaro.Functionalities.Models;

/// <summary>
/// Wrapper that nests the whole client configuration under one MilaRoClientConfig member;
/// SaveAsJsonAsync serializes this shape.
/// </summary>
public record struct MyConfiguration(MilaRoClientConfig MilaRoClientConfig);
public class MilaRoClientConfig
{
    private string _serverUrl;
    private int _serverPort;
    private string _serverHost;
    private readonly string _httpServerProtocol;
    private string _websocketServerProtocol;
    private readonly string _httpPath = Constants.MilaroHttpEndpoint;
    private readonly string _wsPath = Constants.MilaroWebsocketEndpoint;
    /// <summary>
    /// Holds the ClientSecret and LoginHash property names handed to ToStringProperties, which
    /// builds the output of ToString.
    /// </summary>
    private readonly ToStringProperties _toStringProperties;

    public MilaRoClientConfig()
    {
        _httpServerProtocol = "http";
        _websocketServerProtocol = "ws";
        // default host
        _serverHost = "localhost";
        ServerPort = 8082;
        PlaygroundPort = 9001;
        ServerUrl = GetWebSocketServerUrl();
        FrontendId = "fe1";
        ServerTimeoutMillis = 5000;
        StartServerLocal = false;
        StartERegServerLocal = false;
        UseFiscalPrinters = true;
        PongRateMillis = 10000;
        ERegConfiguration = new ERegConfiguration();
        WingesfarConfiguration = new WingesfarConfiguration();
        UpdateConfiguration = new UpdateConfiguration();
        AuthenticationConfiguration = new AuthenticationConfiguration();
        VatDepartments = new VatDepartments();
        PrinterModelConfigs = new PrinterModelConfigs();
        G3BackendLogConfig = new G3BackendLogConfig();
        TiConnectorConfiguration = new TiConnectorConfiguration();
        UseMockAuthentication = false;
        SendRetryDelay = 500;
        SendRetryMaxAttempts = 10;
        LogDir = "log";
        LogName = null;
        Version = "0.0.0.0";
        WaitPlaygroundPort = false;
        ServerInternalApiPrefix = "int-";
        _toStringProperties = new ToStringProperties(new List<string> { nameof(AuthenticationConfiguration.ClientSecret), nameof(AuthenticationConfiguration.LoginHash) });
    }

    public bool UseFiscalPrinters { get; set; }
    public string ServerInternalApiPrefix { get; set; }
    public bool UseMockAuthentication { get; set; }

    public bool StartAuthenticationServerLocal { get; set; }
    public PrinterModelConfigs PrinterModelConfigs { get; set; }
    public VatDepartments VatDepartments { get; set; }
    public ERegConfiguration ERegConfiguration { get; set; }
    public WingesfarConfiguration WingesfarConfiguration { get; set; }
    public UpdateConfiguration UpdateConfiguration { get; set; }
    public AuthenticationConfiguration AuthenticationConfiguration { get; set; }
    public G3BackendLogConfig G3BackendLogConfig { get; set; }

    public TiConnectorConfiguration TiConnectorConfiguration { get; set; }

    public string WebSocketEndPoint => GetWebSocketServerUrl();

    public string HttpEndPoint => GetHttpServerUrl();

    public int PongRateMillis { get; set; }

    private string GetHttpServerUrl()
    {
        var host = _serverHost;
        if (!IsLocalHost(_serverHost)) host = ServerInternalApiPrefix + _serverHost;
        return $"{_httpServerProtocol}://{host}:{ServerPort}/{_httpPath}";
    }

    private bool IsLocalHost(string url)
    {
        return url.Contains("localhost") || url.Contains("127.0.0.1");
    }

    private string GetWebSocketServerUrl()
    {
        return $"{_websocketServerProtocol}://{_serverHost}:{ServerPort}/{_wsPath}";
    }

    public int PlaygroundPort { get; set; }

    /// <summary>
    /// Setting the port rebuilds the stored URL from the current scheme and host. It keeps what
    /// ServerUrl parsed and replaces only the port.
    /// </summary>
    public int ServerPort
    {
        get => _serverPort;
        set
        {
            _serverPort = value;
            _serverUrl = GetWebSocketServerUrl();
        }
    }

    public string FrontendId { get; set; }
    /// <summary>
    /// Only MergeWithToken sets it, and XML serialization skips it.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public string CurrentToken { get; private set; }

    /// <summary>
    /// The value must be an absolute URI, or the Uri constructor throws. Its port, host and scheme
    /// replace the stored ones, and the scheme of the HTTP URL is not affected.
    /// </summary>
    public string ServerUrl
    {
        get => _serverUrl;
        set
        {
            _serverUrl = value;
            var url = new Uri(_serverUrl);
            _serverPort = url.Port;
            _serverHost = url.Host;
            _websocketServerProtocol = url.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped);
        }
    }

    public override string ToString()
    {
        return _toStringProperties.GetPropertiesInStringOf(this, "   ");
    }

    public bool Show { get; set; }

    public int ServerTimeoutMillis { get; set; }

    public bool StartServerLocal { get; set; }

    public bool StartERegServerLocal { get; set; }

    public int SendRetryDelay { get; set; }
    public int SendRetryMaxAttempts { get; set; }
    public string LogDir { get; set; }
    public string LogName { get; set; }
    public string Version { get; set; }
    public bool WaitPlaygroundPort { get; set; }

    /// <summary>
    /// The ??= operator keeps any tenant value already configured and takes the token's value only
    /// where none is set. CurrentToken is always replaced.
    /// </summary>
    public void MergeWithToken(VELREFENToken token)
    {
        AuthenticationConfiguration.TenantId ??= token.Data.TenantId;
        AuthenticationConfiguration.RootTenantId ??= token.Data.RootTenantId;
        AuthenticationConfiguration.ParentTenantId ??= token.Data.ParentTenantId;
        AuthenticationConfiguration.LocalizationCode ??= token.Data.LocalizationCode;
        CurrentToken = token.Value;
    }

    public DhAddressDto GetSubscriptionAddress()
    {
        return AuthenticationConfiguration.GetSubscriptionAddress();
    }

    /// <summary>
    /// Serialized with RestSharp's JSON serializer, and File.WriteAllTextAsync replaces any
    /// existing file at filename.
    /// </summary>
    public async Task SaveAsJsonAsync(string filename)
    {
        var serializer = new RestSharp.Serialization.Json.JsonSerializer();
        var content = serializer.Serialize(new MyConfiguration(this));
        await File.WriteAllTextAsync(filename, content);
    }
}
