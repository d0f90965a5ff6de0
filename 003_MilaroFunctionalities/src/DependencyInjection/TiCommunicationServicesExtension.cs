using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using Milaro.Functionalities.Services.Ti.Common.Services;
using Milaro.Functionalities.Services.Ti.EPrescription.ErxCommunication;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Services;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public static class TiCommunicationServicesExtension
{
    /// <summary>
    /// Registers the TI connector and e-prescription services and the two TI background services,
    /// which do nothing while TI is off. The routes get the real TiService only when
    /// TiConnectorConfiguration:EnableTi is true, else the empty TiDummyService. With TI on, the
    /// configuration is wrapped so the adapter reads its "Application" settings from
    /// TiConnectorConfiguration.
    /// </summary>
    public static IServiceCollection AddTiCommunicationServices(this IServiceCollection services, IConfiguration configuration)
    {
        var tiEnabled = TiHelper.TiEnabled(configuration);
        var erxConfiguration = new ConfigurationBuilder().AddConfiguration(configuration).AddErxConfigurationWrapper().Build();
        if (tiEnabled)
        {
            services.AddSingleton<IConfiguration>(erxConfiguration);
        }

        services.AddErxCommunicationServices(erxConfiguration);

        // With the configuration provider on, the connector settings come at run time through the
        // setConfiguration route; otherwise from TiConnectorConfiguration:TiConnector.
        if (TiHelper.ConfigurationProviderEnabled(configuration))
        {
            services.AddSingleton<ITiConnectorConfigurationProvider, TiConnectorConfigurationProvider>();
        }
        else
        {
            services.AddSingleton<ITiConnectorConfigurationProvider, StaticTiConnectorConfigurationProvider>();
        }

        services.AddSingleton<ICertificateValidatorProvider, CertificateValidatorProvider>();
        services.AddSingleton<IHttpClientFactoryWithHandler, HttpClientFactoryWithHandler>();
        // Transient, so each channel reads the service directory with the current certificates.
        services.AddTransient(CreateServiceDirectoryHttpClient);
        services.AddTransient<ITiConnectorInformationService, TiConnectorInformationService>();
        services.AddTransient(typeof(ITiConnectorChannelFactory<>), typeof(TiConnectorChannelFactory<>));
        services.AddSingleton<ITiConnectorChannelFactory, TiConnectorChannelFactory>();
        services.AddSingleton<ITiContextProvider, TiContextProvider>();

        services.AddSingleton<ICardService, CardService>();
        services.AddSingleton<ICertificateService, CertificateService>();
        services.AddSingleton<IEventService, EventService>();
        services.AddSingleton<IStatusService, StatusService>();
        services.AddSingleton<ISubscriptionService, SubscriptionService>();
        services.AddSingleton<ITiConfigurationService, TiConfigurationService>();
        services.AddSingleton<ITiDeviceInformationService, TiDeviceInformationService>();
        services.AddHttpClient<IVsdService, VsdService>();
        services.AddHttpClient<ITiConnectorService, TiConnectorService>();

        if (tiEnabled)
        {
            services.AddSingleton<ITiService, TiService>();
        }
        else
        {
            services.AddSingleton<ITiService, TiDummyService>();
        }

        services.AddHostedService<TiStartupBackgroundService>();
        services.AddHostedService<EventListenerBackgroundService>();

        return services;
    }

    /// <summary>
    /// The client presents the configured client certificate and checks the connector's certificate
    /// like the SOAP channels do.
    /// </summary>
    private static TiConnectorServiceDirectoryHttpClient CreateServiceDirectoryHttpClient(IServiceProvider provider)
    {
        var configurationProvider = provider.GetRequiredService<ITiConnectorConfigurationProvider>();
        var configuration = configurationProvider.GetConfigurationAsync().GetAwaiter().GetResult();
        var validator = provider.GetRequiredService<ICertificateValidatorProvider>()
            .GetCertificateValidator(configuration.ServerCertificates);

        return new TiConnectorServiceDirectoryHttpClient(
            provider.GetRequiredService<IHttpClientFactoryWithHandler>()
                .CreateHttpClient(HttpClientFactoryWithHandler.MutualTlsHandler(configuration.ClientCertificate, validator)),
            configurationProvider);
    }
}
