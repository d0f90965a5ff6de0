/*
 * Adds a host-builder extension that, once services are configured, turns on the options system
 * and passes the service collection, the host configuration and the command-line arguments to
 * ContainerRegistration.AddFunctionalDependencies.
 */
using Milaro.Functionalities.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Milaro.Functionalities.DependencyInjection;

public static class ConfigureServicesExtension
{
    public static IHostBuilder ConfigureMilaRoClientServices(this IHostBuilder hostBuilder, string[] args)
    {
        return hostBuilder.ConfigureServices((context, services) =>
            ContainerRegistration.AddFunctionalDependencies(services.AddOptions(), context.Configuration,
                args));
    }
}
