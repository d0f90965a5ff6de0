using System;
using System.Collections.Concurrent;

namespace Milaro.Core.Common;

/// <summary>
/// Runs work one at a time for each name; work under different names runs side by side.
/// </summary>
public class NamedQueue<T>
{
    private readonly ConcurrentDictionary<string, object> _locks = new();

    public T Enqueue(string name, Func<T> work)
    {
        lock (_locks.GetOrAdd(name ?? string.Empty, _ => new object()))
        {
            return work();
        }
    }
}
