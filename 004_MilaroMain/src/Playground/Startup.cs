/*
 * Configures the playground web app: controllers with Razor views compiled at runtime, static
 * files, attribute-routed API controllers, and a conventional route. With that route's defaults, /
 * and /Playground both reach PlaygroundController.Index, while api paths match the attribute
 * routes.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Milaro.Main.Playground;

public class Startup
{
    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddControllersWithViews().AddRazorRuntimeCompilation();
        services.AddMvc();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        app.UseRouting();
        app.UseStaticFiles();

        app.UseEndpoints(endpoints => {
            endpoints.MapControllers();
            endpoints.MapControllerRoute(
                "mvc",
                "{controller=Playground}/{action=Index}");
        });
    }
}
