/*
 * Supplies a route description that is rebuilt on every Provide call. The stored
 * SimpleRouteDescription is passed to the given factory each time, and the factory's result is
 * returned as the description.
 */
using System;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public class DynamicRouteDescriptionProvider<T> : IRouteDescriptionProvider where T : IRouteDescription
{
    private readonly SimpleRouteDescription _simpleDescription;
    private readonly Func<SimpleRouteDescription, T> _getDescription;

    public DynamicRouteDescriptionProvider(SimpleRouteDescription simpleDescription, Func<SimpleRouteDescription, T> getDescription)
    {
        _simpleDescription = simpleDescription;
        _getDescription = getDescription;
    }

    public IRouteDescription Provide()
    {
        return _getDescription(_simpleDescription);
    }
}
