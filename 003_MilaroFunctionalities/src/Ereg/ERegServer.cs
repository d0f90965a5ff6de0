/*
 * Launches a local ERegServer executable and blocks until a pluggable wait strategy reports it up.
 * StartServer prepares Windows first: it copies Configuration.xml and writes the SimReg registry
 * value through an elevated copyadmin.exe helper. It then starts the process and polls the
 * strategy every 100 ms, and each poll returns a WaitStatus. Paths come from CurrentDirectory,
 * except the simulator log, which follows the SimReg value. StopServer deletes that log and kills
 * the process, and Dispose calls it.
 */
using System.Diagnostics;
using System.Reflection;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Milaro.Functionalities.Ereg;

public class WaitStatus
{
    private readonly string _description;
    public bool IsUp { get; }
    public bool IsReady { get; }
    /// <summary>
    /// Polling continues only while the server is not up, so a server that is up but not ready
    /// still ends the wait.
    /// </summary>
    public bool Wait => !IsUp;

    public WaitStatus(string description, bool isUp, bool isReady)
    {
        _description = description;
        IsUp = isUp;
        IsReady = isReady;
    }

    public override string ToString()
    {
        return _description;
    }

    /// <summary>
    /// A status returned by the client counts as up, and readiness comes from EregIsReady.
    /// </summary>
    public static WaitStatus Ok(Milaro.EReg.Services.IEregStatus eregStatus)
    {
        return new WaitStatus(eregStatus.ToString(),true, eregStatus.EregIsReady);
    }
    /// <summary>
    /// A failed status call counts as neither up nor ready, so polling continues.
    /// </summary>
    public static WaitStatus Ko(Milaro.EReg.Models.EregError eregError)
    {
        return new WaitStatus(eregError.Message, false, false);
    }
}

public class ERegServer : IDisposable
{
    private bool _disposed;
    private readonly IEregServerWaitStrategy _waitStrategy;
    private readonly ILogger<ERegServerService> _logger;
    public Process? EregProcess { get; private set; }

    const string EregVersion = "v5.6.2.0";
    private const string SimregRegistryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\POSfor.NET\\ControlAssemblies";
    public string CurrentDirectory { get; set; }

    /// <summary>
    /// Waits on the status reported through the configured ereg client instead of on the simulator
    /// log.
    /// </summary>
    public static ERegServer WithEregClientWaitStrategy(string currentDirectory, MilaRoClientConfig config, ILogger<ERegServerService> logger)
    {
        return new ERegServer(currentDirectory, new EregClientStatus(config), logger);
    }

    /// <summary>
    /// The log path is read at construction time, before SetupSimreg can write the SimReg value, so
    /// it is the simulator folder beside the program that SetupSimreg then writes.
    /// </summary>
    public ERegServer() : this(new LogFileWaitStrategy(SimregLogFilename(), "PrinterId --> [SimReg1400]"))
    {
    }

    /// <summary>
    /// If the assembly's directory can't be found, the empty string leaves every Resources path
    /// relative to the working directory.
    /// </summary>
    public ERegServer(IEregServerWaitStrategy waitStrategy)
        : this(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, waitStrategy)
    {
    }
    public ERegServer(string currentDirectory)
        : this(currentDirectory, new LogFileWaitStrategy(SimregLogFilename(), "PrinterId --> [SimReg1400]"))
    {
    }

    public ERegServer(string currentDirectory, IEregServerWaitStrategy waitStrategy, ILogger<ERegServerService>? logger = null)
    {
        _waitStrategy = waitStrategy;
        _logger = logger;
        CurrentDirectory = currentDirectory;
        _disposed = false;
    }

    /// <summary>
    /// Setup must finish before the process starts. The call returns only once the strategy stops
    /// reporting Wait, and there is no time limit.
    /// </summary>
    public void StartServer(TextWriter output = null)
    {
        SetupSimreg();
        StartEregServerProcess(output);
        BlockThreadUntilBootStrapped();
    }

    /// <summary>
    /// Deleting the log means a later log-based wait sees only new content. The log path is
    /// resolved now, so it follows the SimReg value written during setup. Kill runs only for a
    /// process that was started and is still running, and a 2-second delay follows it.
    /// </summary>
    public async Task StopServer()
    {
        if (File.Exists(SimregLogFilename()))
        {
            File.Delete(SimregLogFilename());
        }

        if (File.Exists(SimregLogFilename() + ".copy"))
        {
            File.Delete(SimregLogFilename() + ".copy");
        }
        
        if (EregProcess is {HasExited: false})
        {
            EregProcess.Kill();
            await Task.Delay(2000);
        }
    }

    private void SetupSimreg()
    {
        // On platforms other than Windows nothing is prepared, and the configuration is copied
        // before the registry value is written.
        if (!OperatingSystem.IsWindows()) return;
        CopyConfigurationToProgramData();
        SetupWindowsRegistry();
    }

    private void SetupWindowsRegistry()
    {
        var simregDir = Path.Combine(ERegResourcesDir(), "Simreg");
        // Registry.GetValue returns the "" default when the value is absent and null when the key
        // is; an existing simulator path is left as is.
        if (string.IsNullOrEmpty((string) Registry.GetValue(SimregRegistryKey, "SimReg", "")))
        {
            CopyAdmin($"r {SimregRegistryKey} SimReg \"{simregDir}\"");
        }
    }

    private string ResourcesDir()
    {
        return Path.Combine(CurrentDirectory, "Resources");
    }
    private string ERegResourcesDir()
    {
        return Path.Combine(ResourcesDir(), "EReg");
    }

    public static string SimregResourcesDir()
    {
        // Until the SimReg value is written, the folder beside the program, which it will name, is used.
        var simregDir = OperatingSystem.IsWindows() ? (string) Registry.GetValue(SimregRegistryKey, "SimReg", "") : null;
        return string.IsNullOrEmpty(simregDir) ? Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "Resources", "EReg", "Simreg") : simregDir;
    }

    private string ERegServerExecutable()
    {
        return Path.Combine(ResourcesDir(), "EReg", EregVersion, "ERegServer", "EReg.Server.UI.exe");
    }

    /// <summary>
    /// Runs copyadmin.exe elevated through the runas verb, which requires UseShellExecute, and waits
    /// for the helper to finish.
    /// </summary>
    private void CopyAdmin(string args)
    {
        // As used here, the first argument picks the helper's operation: c takes a source and a
        // destination, d takes a directory, and r takes a key, a value name and data.
        var processInfo = new ProcessStartInfo(Path.Combine(ResourcesDir(), "copyadmin.exe"))
        {
            Arguments = args,
            Verb = "runas",
            UseShellExecute = true
        };
        Process.Start(processInfo)?.WaitForExit();
    }

    private void CopyConfigurationToProgramData()
    {
        var dir = Environment.GetEnvironmentVariable("PROGRAMDATA") + "\\Microsoft\\Point Of Service\\Configuration\\";
        var filename = "Configuration.xml";
        var dest = dir + filename;
        // An existing Configuration.xml is never overwritten.
        if (File.Exists(dest)) return;
        if (!Directory.Exists(dir))
        {
            CreateDirectory(dir);
        }

        Copy(Path.Combine(ERegResourcesDir(), filename), dest);
    }

    private void Copy(string source, string destination)
    {
        CopyAdmin($"c \"{source}\" \"{destination}\"");
    }

    /// <summary>
    /// Checks each prefix from the drive root and creates the missing ones through the helper,
    /// parent first. For example, C:\A\B\ splits into C:, A, B and an empty tail, which gives
    /// checks of C:\A, C:\A\B and C:\A\B\.
    /// </summary>
    private void CreateDirectory(string dir)
    {
        var arr = dir.Split('\\');
        var existing = arr[0] + "\\";
        foreach (var s in arr.Skip(1))
        {
            var directory = existing + s;
            if (!Directory.Exists(directory))
            {
                CopyAdmin("d \"" + directory + "\"");
            }

            existing = directory + "\\";
        }
    }

    /// <summary>
    /// Polls every 100 ms, logs each status when a logger exists, and stops at the first status
    /// whose Wait is false.
    /// </summary>
    private void BlockThreadUntilBootStrapped()
    {
        WaitStatus waitStatus;
        do
        {
            waitStatus = _waitStrategy.WaitStatus();
            _logger?.LogInformation($"Ereg wait status is: {waitStatus}");
            if (waitStatus.Wait)
            {
                Thread.Sleep(100);
            }
        } while (waitStatus.Wait);
    }

    private void StartEregServerProcess(TextWriter output)
    {
        var serverFileName = ERegServerExecutable();
        output?.WriteLine("starting ereg server " + serverFileName);
        var p = new ProcessStartInfo(serverFileName);
        EregProcess = Process.Start(p);
        output?.WriteLine("... started");
    }

    private string SetupSimregLog()
    {
        var logFilename = SimregLogFilename();
        if (File.Exists(logFilename))
        {
            File.Delete(logFilename);
        }

        return logFilename;
    }

    /// <summary>
    /// Resolved on every call as the simreg dir followed by log\SimRegPath1.log.
    /// </summary>
    public static string SimregLogFilename()
    {
        return Path.Combine(SimregResourcesDir(), "log", "SimRegPath1.log");
    }

    /// <summary>
    /// Only the first call acts. The finalizer path marks the object disposed without stopping the
    /// server.
    /// </summary>
    private async void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                await StopServer();
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~ERegServer()
    {
        Dispose(false);
    }
}
