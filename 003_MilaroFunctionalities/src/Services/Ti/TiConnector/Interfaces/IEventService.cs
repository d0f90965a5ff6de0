/*
 * Contract for the connector event service: it lists cards, either all of them or filtered by
 * type, lists card terminals, manages subscriptions (subscribe, list, renew, unsubscribe one or
 * all), reads connector resource status and returns the handles of the first SMC-B and first eGK.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface IEventService
{
    public Task<IList<CardInformation>> GetCardsAsync();
    /// <summary>
    /// This overload filters by the domain CardTypeEnum, not by the connector's generated
    /// CardTypeType.
    /// </summary>
    public Task<IList<CardInformation>> GetCardsAsync(CardTypeEnum cardType);
    public Task<Subscription> SubscribeAsync(string topic);
    public Task<IList<Subscription>> GetSubscriptionsAsync();
    public Task UnsubscribeAllAsync();
    public Task<ConnectorStatus> GetResourceInfoAsync();
    public Task UnsubscribeAsync(Subscription subscription);
    public Task RenewSubscriptionsAsync(IList<Subscription> subscriptions);
    /// <summary>
    /// The context defaults to null, so callers may omit it.
    /// </summary>
    public Task<IList<TiDeviceInformation>> GetCardTerminalsAsync(ContextType? context = null);
    /// <summary>
    /// Returns the card handles of the first SMC-B and the first eGK.
    /// </summary>
    public Task<(string smcB, string egk)> GetHandlesAsync();
}
