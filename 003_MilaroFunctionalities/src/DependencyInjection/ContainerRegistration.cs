/*
 * Registers the client's functional services in the DI container, nearly all as singletons, and
 * finishes by chaining the TI communication registrations. The object returned by
 * DhConfigurationService.GetConfiguration(args) is registered as a singleton. The websocket client
 * is assembled by hand from MilaRoClientConfig, the token manager and the busy semaphore.
 */
using Milaro.EReg.ConfigurationModels;
using Milaro.Functionalities.Contracts;
using Milaro.Functionalities.Contracts.Encryption;
using Milaro.Functionalities.Models;
using MilaRo.Core.Communication;
using Milaro.Functionalities.Services;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Wingesfar;
using Microsoft.Extensions.DependencyInjection;
using Milaro.EReg.Contracts;
using Milaro.EReg.Services;
using Milaro.Core;
using Milaro.Core.Contracts;
using Milaro.Functionalities.Api;
using Milaro.Functionalities.Api.Operations;
using Milaro.Functionalities.Api.RoutingTable;
using Milaro.Functionalities.Api.Wingesfar;
using Microsoft.Extensions.Configuration;
using Milaro.Core.Model;
using Milaro.Core.Update;
using RestSharp;

namespace Milaro.Functionalities.DependencyInjection
{
    public static class ContainerRegistration
    {
        /// <summary>
        /// args is captured by the configuration factory below; configuration is used only by
        /// AddTiCommunicationServices.
        /// </summary>
        public static IServiceCollection AddFunctionalDependencies(this IServiceCollection services,
            IConfiguration configuration, string[] args)
        {
            services.AddSingleton<IEncryption, AesEncryption>();
            services.AddSingleton<EncryptionService>();
            services.AddSingleton<CommandlineParser>();
            services.AddSingleton<ERegConfiguration>();
            services.AddSingleton<ITokenManager, TokenManager>();
            services.AddSingleton<IReceiptPrinterFactory, ERegReceiptPrinterFactory>();
            services.AddSingleton<IFileSystemFactory, FileSystemFactory>();
            services.AddSingleton<IFileImportClient, FileImportClient>();
            services.AddSingleton<IFileExportClient, FileExportClient>();
            services.AddSingleton<IFileDeleteClient, FileDeleteClient>();
            services.AddSingleton<DhConfigurationService>();
            services.AddSingleton<IFiscalReceiptPrinter, FiscalReceiptPrinter>();
            services.AddSingleton<RoutingTableService>();
            services.AddSingleton<IMilaroClientService, MilaroClientService>();
            services.AddSingleton<ERegServerService>();
            services.AddSingleton<ITSCardReader, TsCardReader>();
            services.AddSingleton<IDhcUpdater, UpdateService>();
            services.AddSingleton<IShutdownService, ShutdownService>();
            services.AddSingleton<IBusySemaphore, BusySemaphore>();

            // IDhcUpdater is also registered here as a typed HttpClient, after the singleton
            // registration above. Resolving a single IDhcUpdater therefore yields the later
            // registration. The handler behind this client is pooled and recycled every five
            // minutes, while IUpdaterV2 keeps the default lifetime.
            services.AddHttpClient<IDhcUpdater, UpdateService>()
                .SetHandlerLifetime(TimeSpan.FromMinutes(5));
            services.AddHttpClient<IUpdaterV2, UpdateService>();
            services.AddSingleton<IUpdateAgentClient, UpdateAgentClient>();

            // Singleton factories run on first resolution, so GetConfiguration runs once, lazily,
            // with the captured args. The factory's return type decides the service type it is
            // registered under.
            services.AddSingleton(provider =>
            {
                return provider.GetRequiredService<DhConfigurationService>().GetConfiguration(args);
            });
            // Passed as a method group, so the websocket client is created on first resolution.
            services.AddSingleton(CreateDhWebsocketClient);
            services.AddSingleton<IWingesfarCaller, WingesfarCaller>();
            services.AddSingleton<ExportWgService>();
            services.AddSingleton<PublishCommandService<IDhMessage>>();

            // Returns the collection from the TI registrations so callers can keep chaining.
            return services.AddTiCommunicationServices(configuration);
        }

        /// <summary>
        /// new Uri throws if ServerUrl is not an absolute URI, and that exception surfaces when
        /// DhWebsocketClient is first resolved.
        /// </summary>
        private static DhWebsocketClient CreateDhWebsocketClient(IServiceProvider provider)
        {
            MilaRoClientConfig config = provider.GetRequiredService<MilaRoClientConfig>();
            ITokenManager tokenManager = provider.GetRequiredService<ITokenManager>();
            IBusySemaphore busySemaphore = provider.GetRequiredService<IBusySemaphore>();
            return new DhWebsocketClient(
                new Uri(config.ServerUrl),
                new DhAckResponseFactory(),
                config.PongRateMillis,
                tokenManager,
                busySemaphore);
        }
    }
}
