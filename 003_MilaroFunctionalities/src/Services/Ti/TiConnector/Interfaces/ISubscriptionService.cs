/*
 * Checks and establishes connector subscriptions, or removes all of them.
 */
using System.Threading.Tasks;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface ISubscriptionService
{
    public Task CheckAndSubscribeAsync();

    public Task UnsubscribeAllAsync();
}
