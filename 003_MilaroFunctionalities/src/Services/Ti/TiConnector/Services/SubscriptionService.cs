using System.Linq;
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

/// <summary>
/// Keeps a connector subscription for card events, whose CETP events the event listener receives.
/// </summary>
public class SubscriptionService : ISubscriptionService
{
    private const string CardTopic = "CARD";

    private readonly IEventService _eventService;

    public SubscriptionService(IEventService eventService)
    {
        _eventService = eventService;
    }

    /// <summary>
    /// Subscribes to the card topic unless the connector already lists a subscription for it.
    /// </summary>
    public async Task CheckAndSubscribeAsync()
    {
        var subscriptions = await _eventService.GetSubscriptionsAsync();
        if (subscriptions.All(subscription => subscription.Topic != CardTopic))
        {
            await _eventService.SubscribeAsync(CardTopic);
        }
    }

    public Task UnsubscribeAllAsync()
    {
        return _eventService.UnsubscribeAllAsync();
    }
}
