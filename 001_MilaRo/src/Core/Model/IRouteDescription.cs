/*
 * Read-only route description with an active flag, a category, a key and text, which it hands to a
 * consumer through ApplyTo.
 */
using MilaRo.Core.Communication;
using Milaro.Core.Models;

namespace Milaro.Core.Model;

public interface IRouteDescription
{
    bool Active { get; }

    RouteCategoryEnum Category { get; }

    DhRouteKey Key { get; }

    string Description { get; }

    void ApplyTo(IRouteDescriptionConsumer consumer);
}
