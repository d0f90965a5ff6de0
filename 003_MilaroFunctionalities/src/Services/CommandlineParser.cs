/*
 * Builds a client configuration from command-line switches by registering one Mono.Options
 * callback per switch, each writing a converted value into a shared local config that starts as
 * the caller's object. Parsing runs the callbacks in argument order, and then the client secret is
 * decrypted once over the final result. The config-file switches load whole objects through
 * XmlFileReader. Any exception from reading a file, converting a value or parsing is returned as a
 * ReadingConfigurationError instead of being thrown. The help and version switches print to the
 * console and set Show so the caller can stop.
 */
using System;
using System.Reflection;
using Milaro.Functionalities.Models;
using Milaro.Core.Model;
using Milaro.EReg.Models;
using LanguageExt;
using Mono.Options;
using static Milaro.Core.Helpers.EitherExtensions;

namespace Milaro.Functionalities.Services;

/// <summary>
/// Turns command-line switches into a MilaRoClientConfig, layered over a starting config.
/// Callbacks run in the order switches appear, so a later switch overrides an earlier one.
/// </summary>
public class CommandlineParser
{
    /// <summary>
    /// Decrypts the client secret once every switch has been applied.
    /// </summary>
    private readonly EncryptionService _encryptionService;
    /// <summary>
    /// Created here rather than passed in, and used only by ReadConfigFile for the three
    /// config-file switches.
    /// </summary>
    private readonly XmlFileReader _xmlReader;

    public CommandlineParser(EncryptionService encryptionService)
    {
        _encryptionService = encryptionService;
        _xmlReader = new XmlFileReader();
    }
    
    /// <summary>
    /// Starts from a default-constructed config, so only the switches given on the command line
    /// change it.
    /// </summary>
    public Either<ReadingConfigurationError, MilaRoClientConfig> ParseCommandLine(string[] cmdArgs)
        => ParseCommandLine(cmdArgs, new MilaRoClientConfig());

    /// <summary>
    /// The starting config is changed in place, not copied, so the caller's object carries the
    /// switch values unless a config-file switch replaces it with a new one.
    /// </summary>
    public Either<ReadingConfigurationError, MilaRoClientConfig> ParseCommandLine(
        string[] cmdArgs,
        MilaRoClientConfig startingConfig)
    {
        try
        {
            // Every callback reads this local rather than startingConfig, so after -cfg assigns a
            // new object, later switches write to that object and values set by earlier switches
            // are lost. For example, '-s a -cfg f.xml' keeps the server URL from f.xml, while
            // '-cfg f.xml -s a' ends with 'a'.
            var cfg = startingConfig;
            // The help texts are interpolated here, before any switch runs, so the defaults they
            // show are the starting config's values.
            OptionSet options = new OptionSet()
                .Add(
                    "cfg|config-file=",
                    "General configuration & Authentication file name",
                    v =>
                    {
                        // Replaces the whole config, including PrinterModelConfigs and
                        // VatDepartments, so -cfgpr and -cfgvat only take effect when they come
                        // after -cfg.
                        cfg = ReadConfigFile<MilaRoClientConfig>(v);
                    }
                    )
                .Add(
                    "cfgpr|config-file-printer=",
                    "Printer Model configuration file name",
                    v =>
                    {
                        cfg.PrinterModelConfigs = ReadConfigFile<PrinterModelConfigs>(v);
                    }
                )
                .Add(
                    "cfgvat|config-file-vat=",
                    "Vat Departments configuration file name",
                    v =>
                    {
                        cfg.VatDepartments = ReadConfigFile<VatDepartments>(v);
                    }
                )
                .Add(
                    "s|server-url=",
                    $"Server url complete of the websocket endpoint. Default {cfg.ServerUrl}",
                    v =>
                    {
                        cfg.ServerUrl = v;
                    }
                )
                .Add(
                    "t|server-timeout=",
                    $"Set the timeout in ms to contact the server. Default {cfg.ServerTimeoutMillis}",
                    v =>
                    {
                        // int.Parse throws for input that is not a number or is out of range, such
                        // as '5s'. The catch below turns that into a configuration error.
                        cfg.ServerTimeoutMillis = ToInt(v);
                    }
                )
                .Add(
                    "pr|pong-rate=",
                    $"Frequency in ms that the client sends a Pong to the server. If 0 it doesn't send any pong. Default {cfg.PongRateMillis}",
                    v =>
                    {
                        cfg.PongRateMillis = ToInt(v);
                    }
                )
                .Add(
                    "sp|local-server-port=",
                    $"The port on which to start the local milaro server. For develop purpose. Default {cfg.ServerPort}",
                    v =>
                    {
                        cfg.ServerPort = ToInt(v);
                    }
                )
                .Add(
                    "spr|server-internal-prefix=",
                    $" prefix of the hostname of the internal API of the Milaro Server. Default {cfg.ServerInternalApiPrefix}",
                    v =>
                    {
                        cfg.ServerInternalApiPrefix = v;
                    }
                )
                .Add(
                    "pp|playground-port=",
                    $"The port on which to start the milaro client playground. Default {cfg.PlaygroundPort}",
                    v =>
                    {
                        cfg.PlaygroundPort = ToInt(v);
                    }
                )
                .Add(
                    "wp|wait-playground-port",
                    $"It wait the playground port to be free, instead of crashing if busy. Default {cfg.WaitPlaygroundPort}",
                    v =>
                    {
                        // This switch has no '=', so it takes no value. Mono.Options passes a
                        // non-null value for '-wp' or '-wp+' and null for '-wp-', which IsPresent
                        // turns into true or false.
                        cfg.WaitPlaygroundPort = IsPresent(v);
                    }
                )
                .Add(
                    "lc|localization-code=",
                    $"Localization Code. Default {cfg.AuthenticationConfiguration.LocalizationCode}",
                    v =>
                    {
                        cfg.AuthenticationConfiguration.LocalizationCode = v;
                    }
                )
                .Add(
                    "tn|tenantId=",
                    $"Tenant Id. Default {cfg.AuthenticationConfiguration.TenantId}",
                    v =>
                    {
                        cfg.AuthenticationConfiguration.TenantId = v;
                    }
                )
                .Add(
                    "dv|deviceId=",
                    $"Device Id. Default {cfg.AuthenticationConfiguration.DeviceId}",
                    v =>
                    {
                        cfg.AuthenticationConfiguration.DeviceId = v;
                    }
                )
                .Add(
                    "fe|frontendId=",
                    $"Frontend Id. Default {cfg.FrontendId}",
                    v =>
                    {
                        cfg.FrontendId = v;
                    }
                )
                .Add(
                    "sra|send-retry-attempts=",
                    $"Maximum number of attempt to try to send a message when it is nacked by the server. Default {cfg.SendRetryMaxAttempts}",
                    v =>
                    {
                        cfg.SendRetryMaxAttempts = ToInt(v);
                    }
                )
                .Add(
                    "srd|send-retry-delay=",
                    $"Delay between one retry attempt and the successive. Default {cfg.SendRetryDelay}",
                    v =>
                    {
                        cfg.SendRetryDelay = ToInt(v);
                    }
                )
                .Add(
                    "ld|log-dir=",
                    $"Log directory name. Default: {cfg.LogDir}",
                    v =>
                    {
                        cfg.LogDir = v;
                    }
                )
                .Add(
                    "ln|log-filename=",
                    $"Log filename. If null, it is milaro-client_tenantId_deviceId.log Default {cfg.LogName}",
                    v =>
                    {
                        cfg.LogName = v;
                    }
                )
                .Add(
                    "sl|start-local-server=",
                    $"Start the docker image of the server. For develop purpose. Default {cfg.StartServerLocal}",
                    v =>
                    {
                        // This switch needs an explicit value read by bool.Parse, such as
                        // '-sl=true', unlike the value-less flags. A value like 'yes' or '1'
                        // throws and becomes a configuration error.
                        cfg.StartServerLocal = ToBool(v);
                    }
                )
                .Add(
                    "es|ereg-station-id=",
                    $"Set EReg station id. Default {cfg.ERegConfiguration.StationId}",
                    v =>
                    {
                        cfg.ERegConfiguration.StationId = v;
                    }
                )
                .Add(
                    "eh|ereg-host=",
                    $"Set EReg host (ip or hostname). Default {cfg.ERegConfiguration.Host}",
                    v =>
                    {
                        cfg.ERegConfiguration.Host = v;
                    }
                )
                .Add(
                    "ep|ereg-port=",
                    $"Set EReg port. Default {cfg.ERegConfiguration.Port}",
                    v =>
                    {
                        // Stored as the raw string with no numeric check, unlike the other ports.
                        cfg.ERegConfiguration.Port = v;
                    }
                )
                .Add(
                    "et|ereg-print-timeout=",
                    $"Set the maximum time that EReg waits for a receipt to be printed. Default {cfg.ERegConfiguration.PrintingTimeout}",
                    v =>
                    {
                        cfg.ERegConfiguration.PrintingTimeout = ToInt(v);
                    }
                )
                .Add(
                    "eld|ereg-log-dir=",
                    $"Set EReg log directory. Default {cfg.ERegConfiguration.LogDir}",
                    v =>
                    {
                        cfg.ERegConfiguration.LogDir = v;
                    }
                )
                .Add(
                    "eln|ereg-log-filename=",
                    $"Set log filename. Default {cfg.ERegConfiguration.LogFilename}",
                    v =>
                    {
                        cfg.ERegConfiguration.LogFilename = v;
                    }
                )
                .Add(
                    "ell|ereg-log-level=",
                    $"Set EReg log level (INFO|DEBUG|WARNING|ERROR). Default {cfg.ERegConfiguration.LogLevel}",
                    v =>
                    {
                        cfg.ERegConfiguration.LogLevel = v;
                    }
                )
                .Add(
                    "ses|start-ereg-server=",
                    $"Start the EReg server locally. For develop purpose. Default {cfg.StartERegServerLocal}",
                    v =>
                    {
                        cfg.StartERegServerLocal = ToBool(v);
                    }
                )
                .Add(
                    "ufp|use-fiscal-printer=",
                    $"Set if this installation uses Fiscal Printers or should ignore any related functionality. Default {cfg.UseFiscalPrinters}",
                    v =>
                    {
                        cfg.UseFiscalPrinters = ToBool(v);
                    }
                )
                .Add(
                    "acl|authentication-client-id=",
                    $"The authentication client ID. Default {cfg.AuthenticationConfiguration.ClientId}",
                    v =>
                    {
                        cfg.AuthenticationConfiguration.ClientId = v;
                    }
                )
                .Add(
                    "as|authentication-server-url=",
                    $"The complete url of the authentication server that serves the token. Default {cfg.AuthenticationConfiguration.Url}",
                    v =>
                    {
                        cfg.AuthenticationConfiguration.Url = v;
                    }
                )
                .Add(
                    "sa|start-authentication-server",
                    $"Start the authentication server locally. For develop purpose. Default {cfg.StartAuthenticationServerLocal}",
                    v =>
                    {
                        cfg.StartAuthenticationServerLocal = IsPresent(v);
                    }
                )
                .Add(
                    "ma|mock-authentication-server",
                    $"Mock the authentication server. For develop purpose. Default {cfg.UseMockAuthentication}",
                    v =>
                    {
                        cfg.UseMockAuthentication = IsPresent(v);
                    }
                )
                .Add(
                    "g3s|g3backend-log-array-size=",
                    $"The size of the array of log message. Default: {cfg.G3BackendLogConfig.G3BackendLogArraySize}",
                    v =>
                    {
                        cfg.G3BackendLogConfig.G3BackendLogArraySize = ToInt(v);
                    }
                )
                .Add(
                    "g3lt|g3backend-log-time-threshold-in-minutes=",
                    $"Time threshold in minutes of log message. Default: {cfg.G3BackendLogConfig.G3BackendLogTimeThresholdInMinutes}",
                    v =>
                    {
                        cfg.G3BackendLogConfig.G3BackendLogTimeThresholdInMinutes = ToInt(v);
                    }
                )
                .Add(
                    "g3sl|g3backend-send-logs=",
                    $"Should send logs or not to the velrefen backend. Default: {cfg.G3BackendLogConfig.SendLogs}",
                    v =>
                    {
                        cfg.G3BackendLogConfig.SendLogs = ToBool(v);
                    }
                )
                .Add(
                    "g3u|g3backend-api-url=",
                    $"Log URL directory of G3 backend. Default: {cfg.G3BackendLogConfig.G3BackendLogApiUrl}",
                    v =>
                    {
                        cfg.G3BackendLogConfig.G3BackendLogApiUrl = v;
                    }
                )
                .Add(
                    "g3ut|g3backend-api-url-timeout=",
                    $"The timeout for the call to G3 backend to send logs. Default: {cfg.G3BackendLogConfig.G3BackendLogTimeout}",
                    v =>
                    {
                        cfg.G3BackendLogConfig.G3BackendLogTimeout = ToInt(v);
                    }
                );


            // Added as a separate statement because these callbacks use options itself, and C#
            // does not allow a local to be used inside its own initializer.
            options
                .Add(
                    "h|help",
                    "Shows this help",
                    v =>
                    {
                        // Show tells the caller to exit, but parsing and decryption still finish
                        // first.
                        cfg.Show = true;
                        // Lists every registered switch, since all the Add calls happen before
                        // Parse runs.
                        options.WriteOptionDescriptions(Console.Out);
                    }
                )
                .Add(
                    "v|version",
                    "Print version number",
                    v =>
                    {
                        cfg.Show = true;
                        Console.Out.WriteLine(Assembly.GetExecutingAssembly().GetName().Version);
                    }
                );
            
            
            // Parse returns the arguments it did not recognise, and they are ignored here, so a
            // mistyped switch does not cause an error.
            options.Parse(cmdArgs);
            // Runs after all switches, so the secret decrypted is the final one, taken from the
            // starting config or from a -cfg file.
            DecryptTokenAuthClientSecret(cfg);

            return cfg;
        }
        catch (Exception e)
        {
            // Catches the ArgumentException from ReadConfigFile, conversion exceptions from ToInt
            // and ToBool, Mono.Options errors such as a missing required value, and any failure
            // during decryption.
            return new ReadingConfigurationError(e, "Error Reading Configuration from given Commandline arguments");
        }
    }

    private void DecryptTokenAuthClientSecret(MilaRoClientConfig cfg)
        => cfg.AuthenticationConfiguration.ClientSecret = _encryptionService.Decrypt(cfg.AuthenticationConfiguration.ClientSecret);

    /// <summary>
    /// Unwraps the reader's Either. A Right is returned as it is, and a Left is thrown as an
    /// ArgumentException with its message, or an empty message if that is null, so it reaches the
    /// catch in ParseCommandLine.
    /// </summary>
    private T ReadConfigFile<T>(string filePath)
        => _xmlReader
            .Read<T>(filePath)
            .Right(configuration => configuration)
            .Left(
                error =>
                    throw new ArgumentException(error.Message ?? "")
            );

    private static bool IsPresent(string v) => v != null;
    private static int ToInt(string v) => int.Parse(v);
    private static bool ToBool(string v) => bool.Parse(v);
}
