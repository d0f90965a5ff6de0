/*
 * Registry that maps route keys to handlers. Route and RouteAction parse a domain string into a
 * DhRouteKey and store a DhRoute that wraps the delegate together with a JObjectMapper for its
 * argument type. Execute looks up the key and invokes the wrapper with the raw arguments. Describe
 * reports each route's description to a consumer.
 */
using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Model;
using LanguageExt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MilaRo.Core.Communication
{
    public class RoutingTable
    {
        private readonly Dictionary<DhRouteKey, DhRoute>
            _routesTable;

        public RoutingTable()
        {
            _routesTable = new Dictionary<DhRouteKey, DhRoute>();
        }

        /// <summary>
        /// Builds a new list copy on each access.
        /// </summary>
        public List<DhRoute> Operations => _routesTable.Values.ToList();

        public DhRoute Route<T, TR>(string domain, Func<T, TR> work)
        {
            return AddRoute<T>(domain, work);
        }

        public DhRoute RouteAction<T>(string domain, Action<T> work)
        {
            return AddRoute<T>(domain, work);
        }

        /// <summary>
        /// An unknown key throws DhUnkownOperationException rather than returning None.
        /// </summary>
        public Option<T> Execute<T>(DhRouteKey routeKey, object args)
        {
            if (_routesTable.ContainsKey(routeKey))
            {
                return _routesTable[routeKey].FunctionWrapper.Invoke<T>(args);
            }

            throw new DhUnkownOperationException($"No routing entry for operation {routeKey}");
        }

        /// <summary>
        /// Runs the lookup and the handler on the thread pool; exceptions from Execute surface when
        /// the task is awaited.
        /// </summary>
        public async Task<Option<T>> ExecuteAsynch<T>(DhRouteKey routeKey, object args)
        {
            return await Task.Run(() => Execute<T>(routeKey, args));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same parsed key is registered twice, so
        /// each key can be routed only once.
        /// </summary>
        private DhRoute AddRoute<T>(string domain, Delegate work)
        {
            var key = DhRouteKey.Parse(domain);
            var dhRoute = new DhRoute(key, this, new FunctionWrapper(work, new JObjectMapper<T>()));
            _routesTable.Add(key, dhRoute);
            return dhRoute;
        }

        /// <summary>
        /// Uses the indexer, so an unknown key throws KeyNotFoundException.
        /// </summary>
        public IRouteDescription Describe(DhRouteKey routeKey)
        {
            return _routesTable[routeKey].GetDescription();
        }

        public void Describe(IRouteDescriptionConsumer descriptionConsumer)
        {
            foreach (var route in _routesTable.Values)
            {
                route.GetDescription().ApplyTo(descriptionConsumer);
            }
        }
    }
}
