/*
 * Wraps a SimpleRouteDescription and attaches a mutable list of device names to it. Description,
 * Category and Key are passed through from the wrapped description, while Active is always true.
 */
using Milaro.Core.Model;
using MilaRo.Core.Communication;

namespace Milaro.Core.Models;

public class DeviceNamesRouteDescription : IRouteDescription
{
    private readonly SimpleRouteDescription _description;
    public List<DeviceName> DeviceNames { get; }

    public DeviceNamesRouteDescription(SimpleRouteDescription description) : this(description,
        new List<DeviceName>())
    {
    }

    /// <summary>
    /// The list passed in is stored as given, not copied, so Add also changes the caller's list.
    /// </summary>
    public DeviceNamesRouteDescription(SimpleRouteDescription description, List<DeviceName> deviceNames)
    {
        _description = description;
        DeviceNames = deviceNames;
    }

    public string Description => _description.Description;
    public bool Active => true;
    public RouteCategoryEnum Category => _description.Category;
    public DhRouteKey Key => _description.Key;

    /// <summary>
    /// Double dispatch that calls the consumer's Use overload for this type.
    /// </summary>
    public void ApplyTo(IRouteDescriptionConsumer consumer)
    {
        consumer.Use(this);
    }

    public void Add(DeviceName deviceName)
    {
        DeviceNames.Add(deviceName);
    }
}
