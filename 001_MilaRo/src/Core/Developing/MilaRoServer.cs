/*
 * Runs the server image as a throwaway Docker container through Testcontainers, bound to a given
 * or random host port. Starting waits until the nested UntilUp condition, which calls IsUpAsync,
 * succeeds. The _stopped flag ties stopping to disposal, so Stop and Dispose skip a container that
 * is already disposed. The synchronous methods block on their async counterparts.
 */
using System;
using System.Threading.Tasks;
using DotNet.Testcontainers.Builders;
using DotNet.Testcontainers.Configurations;
using DotNet.Testcontainers.Containers;
using DotNet.Testcontainers.Images;
using Milaro.Core.Helpers;

namespace Milaro.Core.Developing;

public class MilaRoServer : IDisposable, IAsyncDisposable
{
    public int ExternalPort { get; }

    private const int HttpPort = 8080;
    private readonly IContainer _container;
    private bool _stopped;

    public MilaRoServer(int? externalPort = null, bool useTokenAuth = false)
    {
        // Each retry reruns IsUpAsync through UntilUp, and the wait is bounded to 50 retries.
        var waitStrategy = Wait.ForUnixContainer().AddCustomWaitStrategy(new UntilUp(this), strategy => strategy.WithRetries(50));
        // With no port given, this picks one from 10000 to 10099, because the upper bound of Next
        // is exclusive.
        ExternalPort = externalPort ?? new Random().Next(10000, 10100);
        // A GUID suffix keeps container names distinct across instances. The image is pulled only
        // when it is missing locally, and container port 8080 is mapped to ExternalPort.
        _container = new ContainerBuilder()
            .WithName($"milaro-server{Guid.NewGuid():D}")
            .WithImage("docker.artifactory.example/milaro:main")
            .WithEnvironment("VELREFEN_AUTH_ENABLE", $"{useTokenAuth}")
            .WithEnvironment("APPLICATION_ARGS", "--torlenix.milaro.server.config.cors.allow=true --torlenix.milaro.server.config.heartbeathub.inmemory=true --logging.level.com.valvivex.torlenix=DEBUG --spring.profiles.active=integration-test-no-rabbit")
            .WithExposedPort(HttpPort)
            .WithPortBinding(ExternalPort, HttpPort)
            .WithWaitStrategy(waitStrategy)
            .WithImagePullPolicy(PullPolicy.Missing)
            .Build();
    }

    public string Host => _container.Hostname;

    public bool IsUp()
    {
        // Task.Run moves the async work to the thread pool, so blocking here doesn't wait on the
        // caller's synchronization context.
        return Task.Run(IsUpAsync).GetAwaiter().GetResult();
    }

    public async Task<bool> IsUpAsync()
    {
        // Queries the health path on the mapped host port and expects "UP" in the reply.
        return await ApiHelper.ResponseContainsAsync($"http://{_container.Hostname}:{ExternalPort}", "internal/health", "UP", 100);
    }

    public void Start()
    {
        Task.Run(StartAsync).GetAwaiter().GetResult();
    }

    public Task StartAsync()
    {
        // Cleared so that a later Stop or Dispose disposes this container again.
        _stopped = false;
        return _container.StartAsync();
    }

    public void Stop()
    {
        Task.Run(StopAsync).GetAwaiter().GetResult();
    }

    public async Task StopAsync()
    {
        // Set by DisposeAsync, so a repeated Stop or Dispose returns here instead of disposing
        // again.
        if (_stopped)
        {
            return;
        }
        
        await DisposeAsync().AsTask();
    }
    
    #region IDisposable, IAsyncDisposable

    public void Dispose()
    {
        Stop();
    }

    public ValueTask DisposeAsync()
    {
        _stopped = true;
        return _container.DisposeAsync();
    }

    #endregion

    /// <summary>
    /// A Testcontainers wait condition that reuses the server's own health check, so readiness
    /// means the same thing as IsUpAsync.
    /// </summary>
    private sealed class UntilUp : IWaitUntil
    {
        private readonly MilaRoServer _server;

        public UntilUp(MilaRoServer server) => _server = server;

        public Task<bool> UntilAsync(IContainer container) => _server.IsUpAsync();
    }
}
