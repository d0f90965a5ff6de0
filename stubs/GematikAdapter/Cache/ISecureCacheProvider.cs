// Stand-in for the outside TI adapter library GematikAdapter (not the real library): a cache that
// holds one value per type for the life of the process.
namespace GematikAdapter.Cache;

public interface ISecureCacheProvider<T>
{
    /// <summary>
    /// Returns the cached value, or runs the factory once and keeps its result. A factory that throws
    /// leaves nothing cached, so the next call tries again.
    /// </summary>
    Task<T> GetOrCreateAsync(Func<Task<T>> factory);
}

internal class SecureCacheProvider<T> : ISecureCacheProvider<T>
{
    private readonly SemaphoreSlim _gate = new(1, 1);
    private bool _created;
    private T _value;

    public async Task<T> GetOrCreateAsync(Func<Task<T>> factory)
    {
        await _gate.WaitAsync();
        try
        {
            if (!_created)
            {
                _value = await factory();
                _created = true;
            }

            return _value;
        }
        finally
        {
            _gate.Release();
        }
    }
}
