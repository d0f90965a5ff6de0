/*
 * Entry point that wraps the whole run in logging. Main installs a file-only bootstrap logger.
 * RunInMain then logs versions, hooks unhandled exceptions and runs the start-up delegate, which
 * builds the host and runs App until it returns. Building the host brings in the full Serilog
 * pipeline, with its file path redirected into the configured log directory. The exit code is 1
 * only when the delegate throws, and the finally block flushes the log on every exit.
 */
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.DependencyInjection;
using MilaRo.Core.Communication;
using Milaro.Functionalities;
using Milaro.Main.Playground;
using ILogger = Serilog.ILogger;

namespace Milaro.Main;

public class Program
{
    /// <summary>
    /// Configuration key for the path argument of the second Serilog WriteTo entry (array index 1).
    /// It is overwritten before Serilog reads its configuration.
    /// </summary>
    private const string LogPathKey = "Serilog:WriteTo:1:Args:path";
    private const string LogPathPattern = "log-.log";
    
    public static int Main(string[] args)
    {
        try
        {
            // A bootstrap logger records start-up and host-build failures before configuration is
            // available. Daily rolling adds the date to the log-.log file name.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File("log/" + LogPathPattern, outputTemplate:"{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", rollingInterval: RollingInterval.Day)
                .CreateBootstrapLogger();
            Log.Logger.Information("~".PadLeft(100, '~'));
            return RunInMain(Log.Logger, () =>
            {
                Log.Logger.Information("Building milaro dependencies");
                var hostBuilder = GetMilaRoBuilder(args);
                var host = hostBuilder.Build();
                Log.Logger.Information("Built milaro dependencies");
                // App is constructed with its dependencies resolved from the built host's
                // services.
                var app = ActivatorUtilities.CreateInstance<App>(host.Services);
                app.Run();
            });
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }

    public static int RunInMain(ILogger logger, Action what)
    {
        try
        {
            LogVersion(logger);
            InitializeUnhandledExceptionHandlers(logger);
            what();
        }
        catch (Exception e)
        {
            logger.Fatal(e, "Host terminated unexpectedly: " + e.Message);
            // This is the process exit code. Exceptions that App.Run catches itself never reach
            // here.
            return 1;
        }

        return 0;
    }
    
    private static void LogVersion(ILogger logger)
    {
        var entryAssembly = Assembly.GetEntryAssembly();
        logger.Information($"assembly version: {entryAssembly?.GetName().Version}");
        // Without an entry assembly, the version line is logged empty and the file version is
        // skipped.
        if (entryAssembly is null) return;
        var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(entryAssembly.Location);
        logger.Information($"file version: {fileVersionInfo}");
    }

    private static IHostBuilder GetMilaRoBuilder(string[] args)
    {
        return DhcBuilder.CreateMilaRoClientBuilder(args)
                .ConfigureMilaRoClientServices(args)
            .ConfigureMilaRoClientPlayground()
                .ConfigureServices(services => {
                    services.AddSingleton<IApp, App>();
                })
                .UseServiceProviderFactory(new ConfigurationFirstServiceProviderFactory())
                .UseSerilog((context, services, configuration) =>
                {
                    var cfg = services.GetRequiredService<MilaRoClientConfig>();
                    // For example, a LogDir of logs gives logs/log-.log, which replaces the
                    // configured path before ReadFrom.Configuration applies it.
                    context.Configuration[LogPathKey] = $"{cfg.LogDir}/{LogPathPattern}";
                    configuration.ReadFrom.Configuration(context.Configuration).Enrich.FromLogContext()
                        .WriteTo.VELREFENSink(services.GetRequiredService<ITokenManager>(), cfg);
                });
    }

    /// <summary>
    /// Reads the client configuration as soon as the services are built, before the host's logger
    /// replaces the start-up logger, so that a configuration error still reaches the log.
    /// </summary>
    private sealed class ConfigurationFirstServiceProviderFactory : IServiceProviderFactory<IServiceCollection>
    {
        public IServiceCollection CreateBuilder(IServiceCollection services) => services;

        public IServiceProvider CreateServiceProvider(IServiceCollection services)
        {
            var provider = services.BuildServiceProvider();
            // The resolved instance is discarded. A configuration exception propagates out of
            // hostBuilder.Build into RunInMain, which logs it as fatal and returns 1.
            provider.GetRequiredService<MilaRoClientConfig>();
            return provider;
        }
    }

    private static void InitializeUnhandledExceptionHandlers(ILogger logger)
    {
        // Logs exceptions raised on threads outside RunInMain's try block, such as the auto-update
        // timer callback in App.
        AppDomain.CurrentDomain.UnhandledException += (_, args) =>
        {
            var e = (Exception)args.ExceptionObject;
            logger.Fatal(e,"Unhandled Exception! " + e.Message);
        };
    }
}
