/*
 * Stops the running app through IApp.StopAsync, but only after the busy semaphore lets it pass.
 * Both services are resolved from the provider on each call. Shutdown is the blocking form of the
 * same path.
 */
using System;
using System.Threading.Tasks;
using Milaro.Functionalities.Contracts;
using Milaro.Main;
using Milaro.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Milaro.Functionalities.Services
{
    public class ShutdownService : IShutdownService
    {
        private readonly IServiceProvider _serviceProvider;

        public ShutdownService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public Task ShutdownAsync(bool forceSemaphore = false)
        {
            var dhc = _serviceProvider.GetService<IApp>();
            var semaphore = _serviceProvider.GetService<IBusySemaphore>();
            if (forceSemaphore)
            {
                semaphore.RemoveOne();
            }
            semaphore.WaitIfBusy();
            return dhc.StopAsync();
        }

        public void Shutdown(bool forceSemaphore = false)
        {
            // Task.Run moves the async work off the caller's synchronization context before
            // blocking, so GetResult does not wait on a continuation queued to the thread it is
            // blocking.
            Task.Run(() => ShutdownAsync(forceSemaphore)).GetAwaiter().GetResult();
        }
    }
}
