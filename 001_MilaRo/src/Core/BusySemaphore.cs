using Serilog;

namespace Milaro.Core;

/// <summary>
/// Counts outstanding work; the device is busy while the count is above zero.
/// </summary>
public class BusySemaphore : IBusySemaphore
{
    private long _busyCounter;

    public bool IsBusy => _busyCounter > 0;

    public void AddOne()
    {
        Interlocked.Increment(ref _busyCounter);
    }

    public void RemoveOne()
    {
        // Decrements only from the value that was read above zero, so two callers never both pass one.
        long current;
        while ((current = Interlocked.Read(ref _busyCounter)) > 0 &&
               Interlocked.CompareExchange(ref _busyCounter, current - 1, current) != current)
        {
        }
    }

    /// <summary>
    /// Blocks the calling thread, polling every 200 ms, until the count reaches zero.
    /// </summary>
    public void WaitIfBusy()
    {
        while (IsBusy)
        {
            Log.Logger.Information("DHC is busy doing stuff");
            Thread.Sleep(200);
        }
    }
}
