/*
 * Wires the e-prescription adapter into the host. AddErxConfigurationWrapper swaps the
 * configuration builder for one backed by ErxConfigurationWrapper, but only when TI is enabled.
 * AddErxCommunicationServices registers the milaro TI services as singletons, then the adapter's
 * authentication and e-prescription services. It then replaces the adapter's connector
 * configuration provider with ErxConnectorConfigurationProvider. Finally it removes the adapter's
 * message hub and UserContext options registrations and binds the adapter options from the
 * "TiConnectorConfiguration" section. The order matters: the removals and the replacement only
 * work after the adapter methods have added the registrations they target.
 */
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using Milaro.Functionalities.Services.Ti.Common.Services;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.EPrescription.Services;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using Milaro.Functionalities.Services.Ti.Mapping.Mappers;
using Milaro.Functionalities.Services.Ti.TiConnector;
using GematikAdapter.Authentication;
using GematikAdapter.Authentication.Configuration;
using GematikAdapter.EPrescription.Extensions;
using GematikAdapter.EPrescription.Services.Messages;
using GematikAdapter.TiCommunication.Implementation.Configuration;
using GematikAdapter.TiCommunication.Implementation.Configuration.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Milaro.Functionalities.Services.Ti.EPrescription.ErxCommunication;

public static class ErxServiceExtensions
{
    public static IConfigurationBuilder AddErxConfigurationWrapper(this IConfigurationBuilder builder)
    {
        // The builder is built once here, only to read the TI flag before deciding whether to
        // wrap.
        var config = builder.Build();
        if (!TiHelper.TiEnabled(config))
        {
            return builder;
        }

        // The callers must continue with the returned builder. Its only source is the wrapped
        // snapshot, so sources added later to the original builder are not seen through it.
        var wrappedConfig = new ErxConfigurationWrapper(config);

        // ReSharper disable once NotDisposedResource
        return new ConfigurationBuilder().AddConfiguration(wrappedConfig);
    }

    public static IServiceCollection AddErxCommunicationServices(this IServiceCollection services, IConfiguration configuration)
    {
        var result = services
            .AddSingleton<IEPrescriptionService, EPrescriptionService>()
            .AddSingleton<IBillingService, BillingService>()
            .AddSingleton<IBillingMapper, BillingMapper>()
            .AddSingleton<ICommunicationService, CommunicationService>()
            .AddSingleton<ICryptoService, CryptoService>()
            .AddSingleton<ICryptoMapper, CryptoMapper>()
            .AddSingleton<ITelematikService, TelematikService>()
            .AddSingleton<ITelematikMapper, TelematikMapper>()
            .AddSingleton<IUserContextProvider, UserContextProvider>()
            .AddAuthenticationServices(configuration)
            .AddEPrescriptionServices(configuration, CreateEnvironment())
            .ReplaceTransient<ITiConnectorConfigurationProvider, ErxConnectorConfigurationProvider>()
            .AddErxOptions(configuration);

        // Only the first matching descriptor is removed. Any further registrations for the same
        // service type stay in the collection.
        services.Remove(services.FirstOrDefault(descriptor => descriptor.ServiceType == typeof(IMessageHubService))!);
        services.Remove(services.FirstOrDefault(descriptor => descriptor.ServiceType == typeof(IConfigureOptions<UserContext>))!);

        return result;
    }

    private static IServiceCollection AddErxOptions(this IServiceCollection services, IConfiguration configuration)
    {
        // The option sections are bound under "TiConnectorConfiguration", the same section that
        // the wrapper substitutes for "Application".
        services.AddOptions<OidcClientConfiguration>().Bind(configuration.GetSection("TiConnectorConfiguration:IdentityProvider"));
        services.AddOptions<TiConnectorOptions>().Bind(configuration.GetSection("TiConnectorConfiguration:TiConnector"));

        return services;
    }

    /// <summary>
    /// Removes the first registration of TService whatever its lifetime, then registers
    /// TImplementation as transient. A new instance is therefore created on every resolve.
    /// </summary>
    private static IServiceCollection ReplaceTransient<TService, TImplementation>(this IServiceCollection services)
        where TService : class
        where TImplementation : class, TService
    {
        services.Remove(services.FirstOrDefault(descriptor => descriptor.ServiceType == typeof(TService))!);

        return services.AddTransient<TService, TImplementation>();
    }

    private static IHostEnvironment CreateEnvironment()
    {
        // A freshly constructed hosting environment, not the host's own, is what
        // AddEPrescriptionServices receives.
        return new Microsoft.Extensions.Hosting.Internal.HostingEnvironment();
    }
}
