/*
 * Non-generic factory: each call picks its WCF client channel type and yields that channel
 * asynchronously.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public interface ITiConnectorChannelFactory
{
    Task<TClientChannel> CreateCommunicationAsync<TClientChannel>()
        where TClientChannel : IClientChannel;
}
