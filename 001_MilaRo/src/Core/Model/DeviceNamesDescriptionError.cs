/*
 * Wraps a simple route description together with a printer error, passing through its description,
 * category and key while always reporting the route as inactive.
 */
using MilaRo.Core.Communication;
using Milaro.Core.Models;

namespace Milaro.Core.Model;

public class DeviceNamesDescriptionError : IRouteDescription
{
    private readonly SimpleRouteDescription _description;
    public PrinterError Error { get; }

    public DeviceNamesDescriptionError(SimpleRouteDescription description,
        PrinterError error)
    {
        _description = description;
        Error = error;
    }

    public string Description => _description.Description;
    public bool Active => false;
    public RouteCategoryEnum Category => _description.Category;
    public DhRouteKey Key => _description.Key;
    /// <summary>
    /// The consumer's Use overload for this error type is selected because this has the static type
    /// DeviceNamesDescriptionError.
    /// </summary>
    public void ApplyTo(IRouteDescriptionConsumer consumer) => consumer.Use(this);
}
