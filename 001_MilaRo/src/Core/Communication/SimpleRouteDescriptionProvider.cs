/*
 * Supplies a fixed route description. The constructor builds one SimpleRouteDescription from
 * description, category and key, and every Provide call returns that same instance instead of
 * building a new one.
 */
using Milaro.Core.Models;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication
{
    public class SimpleRouteDescriptionProvider : IRouteDescriptionProvider
    {
        private readonly SimpleRouteDescription _description;

        public SimpleRouteDescriptionProvider(string description, RouteCategoryEnum category, DhRouteKey key)
        {
            _description = new SimpleRouteDescription
            {
                Description = description,
                Category = category,
                Key = key 
            };
        }

        public IRouteDescription Provide()
        {
            return _description;
        }
    }
}
