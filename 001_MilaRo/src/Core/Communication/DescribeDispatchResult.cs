/*
 * Dispatch result of a describe request, carrying the route descriptions built from the routing
 * table.
 */
using Milaro.Core.Model;


namespace MilaRo.Core.Communication;

using DhRouteDescriptions = RouteDescriptions;

public partial class DescribeDispatchResult : IDispatchResult
{
    public DescribeDispatchResult(DhRouteDescriptions description)
    {
        Description = description;
    }

    public DhRouteDescriptions Description { get; }
}
