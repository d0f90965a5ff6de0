/*
 * Internal factory bound to one WCF client channel type, which asynchronously yields a channel of
 * that type.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

interface ITiConnectorChannelFactory<TClientChannel> where TClientChannel : IClientChannel
{
    Task<TClientChannel> CreateCommunicationAsync();
}
