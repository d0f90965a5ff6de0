/*
 * Hooks the playground web server into the generic host. The IHostBuilder overload sets the
 * content root, where views and static files are looked up, from
 * DhcBuilder.GetExecutableDirectory, then calls the IWebHostBuilder overload. That overload binds
 * Kestrel to localhost only, on the PlaygroundPort read from the service container, and uses
 * Startup.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Milaro.Functionalities.Models;
using Milaro.Functionalities;

namespace Milaro.Main.Playground;

public static class ConfigureMilaroPlaygroundExtension
{
    public static IHostBuilder ConfigureMilaRoClientPlayground(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureWebHostDefaults(webBuilder => ConfigureMilaRoClientPlayground(webBuilder.UseContentRoot(
            DhcBuilder.GetExecutableDirectory())));
    }

    public static IWebHostBuilder ConfigureMilaRoClientPlayground(this IWebHostBuilder webBuilder)
    {
        return webBuilder
            .UseKestrel(options =>
            {
                var config = options.ApplicationServices.GetRequiredService<MilaRoClientConfig>();
                options.ListenLocalhost(config.PlaygroundPort);
            })
            .UseStartup<Startup>();
    }
    
}
