// Stand-in for the outside TI adapter library GematikAdapter (not the real library): registers the
// stand-in's e-prescription, message, signing and configuration services.
using GematikAdapter.Cache;
using GematikAdapter.EPrescription.Services;
using GematikAdapter.EPrescription.Workflows;
using GematikAdapter.TiCommunication.Implementation;
using GematikAdapter.TiCommunication.Implementation.Configuration;
using GematikAdapter.TiCommunication.Implementation.Connector;
using GematikAdapter.TiCommunication.Implementation.Connector.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

namespace GematikAdapter.EPrescription.Extensions;

public static class EPrescriptionServiceCollectionExtensions
{
    /// <summary>
    /// The stand-in reads no settings here (the caller binds TiConnectorOptions) and works the same in
    /// every environment. All state lives in singletons, so it lasts as long as the service provider.
    /// </summary>
    public static IServiceCollection AddEPrescriptionServices(this IServiceCollection services, IConfiguration configuration, IHostEnvironment environment)
    {
        services.AddOptions();
        services.TryAddSingleton<IPemCertificateService, PemCertificateService>();

        return services
            .AddSingleton<LocalCard>()
            .AddSingleton<TaskStore>()
            .AddSingleton<IWorkflowFactory, WorkflowFactory>()
            .AddSingleton<IMessagesService, MessagesService>()
            .AddSingleton<ITelematikService, TelematikService>()
            .AddSingleton<TelematikConfigurationProvider>()
            .AddSingleton<ITelematikConfigurationProvider>(provider => provider.GetRequiredService<TelematikConfigurationProvider>())
            .AddSingleton<ITelematikConfigurationMapper, TelematikConfigurationMapper>()
            .AddSingleton(typeof(ISecureCacheProvider<>), typeof(SecureCacheProvider<>));
    }
}
