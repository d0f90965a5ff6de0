/*
 * Holds settings that default to an empty path, IsAph false, 10 DTO send retries and a retry sleep
 * of 1000 milliseconds. ToString lists all four as name: value pairs.
 */
namespace Milaro.Functionalities.Models;

public class WingesfarConfiguration
{
    public WingesfarConfiguration()
    {
        Path = string.Empty;
        SendDtoMaxRetry = 10;
        SendDtoSleepMillisecondsRetry = 1000;
    }

    public string Path { get; set; }
    public bool IsAph { get; set; }

    public int SendDtoMaxRetry { get; set; }

    public int SendDtoSleepMillisecondsRetry { get; set; }

    public override string ToString()
    {
        return
            $"{nameof(Path)}: {Path}, {nameof(IsAph)}: {IsAph}, {nameof(SendDtoMaxRetry)}: {SendDtoMaxRetry}, {nameof(SendDtoSleepMillisecondsRetry)}: {SendDtoSleepMillisecondsRetry}";
    }
}
