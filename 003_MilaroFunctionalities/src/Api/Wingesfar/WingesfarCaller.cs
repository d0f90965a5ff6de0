/*
 * Starts the Wingesfar runtime as a child process and delivers a DTO to it over a local TCP
 * socket. A port number is taken from the shared WingesfarTcpClient singleton and placed on the
 * process command line. The DTO is then sent to that port with a bounded number of retries. The
 * port is released once the process has exited or has been killed after 60 seconds.
 */
using System.Diagnostics;
using Milaro.Core.Common.Exceptions;
using Milaro.Functionalities.Api.Dto;
using Milaro.Functionalities.Models;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Api.Wingesfar;

public class WingesfarCaller : IWingesfarCaller
{
    private readonly WingesfarConfiguration _wingesfarConfiguration;
    private readonly ILogger<WingesfarCaller> _log;
    private readonly WingesfarTcpClient _wingesfarTcpClient = WingesfarTcpClient.Instance;

    private const int ExecutionTimeoutSeconds = 60;
    
    public WingesfarCaller(MilaRoClientConfig config, ILogger<WingesfarCaller> log)
    {
        this._wingesfarConfiguration = config.WingesfarConfiguration;
        this._log = log;
    }
    
    public void CallWingesfar(WingesfarDto wingesfarDto)
    {
        // This check runs before a port is taken, so a missing path reserves nothing.
        if (string.IsNullOrEmpty(this._wingesfarConfiguration.Path))
        {
            throw WgPathNotSetException();
        }
        
        var tcpPort = _wingesfarTcpClient.GetFreePort();
        
        // For Path C:\WG, IsAph false and port 55000, this runs C:\WG\bin\wrun32.exe with "-c
        // C:\WG\gesfar.cfg C:\WG\dhcsocket 55000".
        var startInfo = new ProcessStartInfo
        {
            WorkingDirectory = this._wingesfarConfiguration.Path,
            FileName = Path.Combine(this._wingesfarConfiguration.Path, "bin", "wrun32.exe"),
            Arguments =
                $"-c {this._wingesfarConfiguration.Path}\\" +
                $"{(this._wingesfarConfiguration.IsAph ? "aph" : "gesfar")}.cfg " +
                $"{this._wingesfarConfiguration.Path}" + 
                @$"\dhcsocket {tcpPort}"
        };
        
        using var process = new Process();
        process.StartInfo = startInfo;
        this._log.LogDebug("Starting from {dir} {process} {arguments}", startInfo.WorkingDirectory, startInfo.FileName, startInfo.Arguments); 
        var result = process.Start();
        
        // Sending starts right after Start, so failed attempts are retried up to SendDtoMaxRetry
        // times, pausing SendDtoSleepMillisecondsRetry between them. If every attempt fails, the
        // errors are only logged and the method still waits for the process. A SendDtoMaxRetry of
        // 0 skips sending entirely.
        for (var i = 0; i < this._wingesfarConfiguration.SendDtoMaxRetry; i++)
        {
            try
            {
                WingesfarTcpClient.SendDtoBySocket(wingesfarDto, tcpPort);
                break;
            }
            catch (Exception ex)
            {
                this._log.LogError(ex.Message);
                Thread.Sleep(this._wingesfarConfiguration.SendDtoSleepMillisecondsRetry);
            }
        }
        
        // Waits at most 60 seconds for the process to exit; a process still running after that is
        // killed.
        if (process.WaitForExit(TimeSpan.FromSeconds(ExecutionTimeoutSeconds)))
        {
            this._log.LogInformation("Process ended with status {status} from {dir} {process}",
                result, startInfo.WorkingDirectory, startInfo.FileName);
        }
        else
        {
            process.Kill();
            this._log.LogError("Process killed after {seconds} seconds from {dir} {process}",
                ExecutionTimeoutSeconds, startInfo.WorkingDirectory, startInfo.FileName);
        }
        // Returns the number to the pool so that GetFreePort can compute from a smaller set.
        _wingesfarTcpClient.ReleasePort(tcpPort);
    }
    
    private static DhException WgPathNotSetException()
    {
        return new DhException("Path for Wingesfar is null or empty. Please set a correct path in your file config\\wingesfar-configuration.config");
    }
}
