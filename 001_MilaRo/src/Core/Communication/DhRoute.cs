/*
 * Fluent route builder tied to one route key and routing table. The Route methods delegate
 * registration to the table. DescribeRoute swaps the description provider that Description and
 * GetDescription read. Until it is described, a route has an empty Generic description.
 */
using System;
using Milaro.Core.Common;
using Milaro.Core.Model;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

public class DhRoute
{
    /// <summary>
    /// Replaced by each DescribeRoute call, so the last call wins.
    /// </summary>
    private IRouteDescriptionProvider _descriptionProvider;

    public DhRoute(DhRouteKey key, RoutingTable routingTable, FunctionWrapper functionWrapper)
    {
        Key = key;
        Table = routingTable;
        FunctionWrapper = functionWrapper;
        _descriptionProvider = new SimpleRouteDescriptionProvider(string.Empty, RouteCategoryEnum.Generic,key);
    }

    public DhRouteKey Key { get; }
    /// <summary>
    /// Asks the provider on every read instead of caching the text.
    /// </summary>
    public string Description => _descriptionProvider.Provide().Description;
    public RoutingTable Table { get; }
    public FunctionWrapper FunctionWrapper { get; }

    public DhRoute Route<T, TR>(string domain, Func<T, TR> work)
    {
        // Returns whatever route the table returns, so chained calls continue on that route rather
        // than necessarily on this one.
        return Table.Route<T, TR>(domain, work);
    }
    
    /// <summary>
    /// Registers through the same Table.Route call that Route uses.
    /// </summary>
    public DhRoute BlockingRoute<T, TR>(string domain, Func<T, TR> work)
    {
        return Table.Route<T, TR>(domain, work);
    }

    public DhRoute RouteAction<T>(string domain, Action<T> work)
    {
        return Table.RouteAction<T>(domain, work);
    }

    public DhRoute DescribeRoute(string description, RouteCategoryEnum category = RouteCategoryEnum.Generic)
    {
        _descriptionProvider = new SimpleRouteDescriptionProvider(description, category, Key);
        return this;
    }
    
    public DhRoute DescribeRoute<T>(string description, RouteCategoryEnum category, Func<SimpleRouteDescription, T> getDescription) where T:IRouteDescription
    {
        // getDescription is handed to the provider together with a base description built from the
        // arguments and this route's Key.
        _descriptionProvider = new DynamicRouteDescriptionProvider<T>(
            new SimpleRouteDescription()
            {
                Description=description,
                Category=category,
                Key=Key
            },
            getDescription);
        return this;
    }

    public IRouteDescription GetDescription()
    {
        return _descriptionProvider.Provide();
    }
}
