/*
 * Keeps an ordered list of route descriptions with value equality over that list. From builds one
 * out of a RoutingTable by acting as the consumer the table describes itself to. List replays the
 * stored descriptions in insertion order through the same consumer interface, and each description
 * calls back the Use overload for its own type.
 */
using System.Collections.Generic;
using System.Linq;
using MilaRo.Core.Communication;
using Milaro.Core.Models;

namespace Milaro.Core.Model
{
    public class RouteDescriptions
    {
        private readonly List<IRouteDescription> _descriptions;

        public RouteDescriptions()
        {
            _descriptions = new List<IRouteDescription>();
        }

        protected bool Equals(RouteDescriptions other)
        {
            // Order matters: the same descriptions added in a different order compare unequal.
            return _descriptions.SequenceEqual(other._descriptions);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((RouteDescriptions) obj);
        }

        public override int GetHashCode()
        {
            // Folds the element hashes in order with multiplier 397, a null element counting as 0.
            // Add changes this value, so an instance must not be added to while it serves as a
            // dictionary key.
            return _descriptions != null ? _descriptions.Aggregate(0, (hash, description) => (hash * 397) ^ (description != null ? description.GetHashCode() : 0)) : 0;
        }

        public void Add(IRouteDescription routeDescription)
        {
            _descriptions.Add(routeDescription);
        }

        public void List(IRouteDescriptionConsumer consumer)
        {
            foreach (var description in _descriptions)
                description.ApplyTo(consumer);
        }

        public static RouteDescriptions From(RoutingTable routingTable)
        {
            return new RouteDescriptionsAdapter(routingTable).GetResult();
        }

        private class RouteDescriptionsAdapter : IRouteDescriptionConsumer
        {
            private readonly RoutingTable _routingTable;
            private readonly RouteDescriptions _routesDescriptions;

            public RouteDescriptionsAdapter(RoutingTable routingTable)
            {
                _routingTable = routingTable;
                _routesDescriptions = new RouteDescriptions();
            }

            public RouteDescriptions GetResult()
            {
                // Whatever the table passes to the Use overloads is appended in call order.
                // Calling GetResult again would describe the table once more into the same
                // instance.
                _routingTable.Describe(this);
                return _routesDescriptions;
            }

            public void Use(DeviceNamesRouteDescription routeDescription)
            {
                _routesDescriptions.Add(routeDescription);
            }

            public void Use(SimpleRouteDescription routeDescription)
            {
                _routesDescriptions.Add(routeDescription);
            }

            public void Use(DeviceNamesDescriptionError routeDescription)
            {
                _routesDescriptions.Add(routeDescription);
            }
        }
    }
}
