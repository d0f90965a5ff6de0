using System;
using System.Threading.Tasks;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Common;

/// <summary>
/// A value that is awaited until one of the offered inputs maps to Some. Completed is raised once,
/// when a value arrives or when a wait times out.
/// </summary>
public class FutureMap<TIn, TOut>
{
    private readonly Func<TIn, Option<TOut>> _map;
    private readonly TaskCompletionSource<TOut> _value = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private int _completed;

    public event EventHandler<CompletedEventArgs> Completed;

    public FutureMap(Func<TIn, Option<TOut>> map)
    {
        _map = map;
    }

    public bool TryComplete(TIn input) =>
        _map(input).Match(value =>
        {
            if (!_value.TrySetResult(value))
                return false;
            OnCompleted(true);
            return true;
        }, () => false);

    public async Task<Option<TOut>> WaitValue(int timeoutMillis)
    {
        if (await Task.WhenAny(_value.Task, Task.Delay(timeoutMillis)) == _value.Task)
            return Some(_value.Task.Result);

        OnCompleted(false);
        return None;
    }

    private void OnCompleted(bool hasCompleted)
    {
        if (System.Threading.Interlocked.Exchange(ref _completed, 1) == 0)
            Completed?.Invoke(this, new CompletedEventArgs(hasCompleted));
    }
}
