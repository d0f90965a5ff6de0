/*
 * Describes one connector event subscription: its id, optional termination time, EventTo target,
 * topic and filter.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class Subscription
{
    public string SubscriptionId { get; set; }
    public DateTime? TerminationTime { get; set; }
    public string EventTo { get; set; }
    public string Topic { get; set; }
    public string Filter { get; set; }
}
