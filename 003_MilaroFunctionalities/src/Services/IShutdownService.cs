/*
 * Shutdown in asynchronous and synchronous forms, where forceSemaphore defaults to false in both.
 */
namespace Milaro.Functionalities.Services;

public interface IShutdownService
{
    public Task ShutdownAsync(bool forceSemaphore = false);
    public void Shutdown(bool forceSemaphore = false);
}
