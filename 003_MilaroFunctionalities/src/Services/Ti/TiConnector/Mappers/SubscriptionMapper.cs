/*
 * Copies a connector SubscriptionType into the domain Subscription.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class SubscriptionMapper
{
    /// <summary>
    /// TerminationTime is taken only when TerminationTimeSpecified is set; otherwise it is null,
    /// whatever the TerminationTime field holds.
    /// </summary>
    public static Subscription ToDomain(this SubscriptionType subscription)
        => new()
        {
            SubscriptionId = subscription.SubscriptionID,
            TerminationTime = subscription.TerminationTimeSpecified ? subscription.TerminationTime : null,
            EventTo = subscription.EventTo,
            Topic = subscription.Topic,
            Filter = subscription.Filter
        };
}
