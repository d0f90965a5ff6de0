namespace Milaro.EReg.ConfigurationModels;

/// <summary>
/// Where the eReg server is and how its client logs; the defaults point at a local server.
/// </summary>
public class ERegConfiguration
{
    public string Host { get; set; } = "localhost";
    public string Port { get; set; } = "832";
    public string StationId { get; set; } = "1";
    public string LogDir { get; set; } = "log";
    public string LogLevel { get; set; } = "INFO";
    public string LogFilename { get; set; } = "ereg";

    /// <summary>
    /// Milliseconds to wait for a receipt to be printed.
    /// </summary>
    public int PrintingTimeout { get; set; } = 30000;

    /// <summary>
    /// Names the server in error messages.
    /// </summary>
    public string Server => $"{Host}:{Port}";
}
