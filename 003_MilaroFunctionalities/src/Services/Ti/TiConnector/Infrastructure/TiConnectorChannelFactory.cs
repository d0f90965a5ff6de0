/*
 * Creates client channels of any IClientChannel type. It resolves the typed
 * ITiConnectorChannelFactory<TClientChannel> from the service provider and hands the call to it.
 */
using System.ServiceModel;
using Microsoft.Extensions.DependencyInjection;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

internal class TiConnectorChannelFactory : ITiConnectorChannelFactory
{
    private readonly IServiceProvider _serviceProvider;

    public TiConnectorChannelFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public Task<TClientChannel> CreateCommunicationAsync<TClientChannel>() where TClientChannel : IClientChannel
    {
        // GetRequiredService throws InvalidOperationException when no typed factory is registered
        // for TClientChannel.
        return _serviceProvider.GetRequiredService<ITiConnectorChannelFactory<TClientChannel>>()
            .CreateCommunicationAsync();
    }
}
