/*
 * Plain route description that dispatches itself to a consumer's Use overload and defines value
 * equality. Active starts as true.
 */
using MilaRo.Core.Communication;
using Milaro.Core.Models;

namespace Milaro.Core.Model
{
    public class SimpleRouteDescription : IRouteDescription
    {
        public string Description { get; set; }
        public RouteCategoryEnum Category { get; set; }
        public DhRouteKey Key { get; set; }
        public bool Active { get; set; }

        public SimpleRouteDescription()
        {
            Active = true;
        }

        public void ApplyTo(IRouteDescriptionConsumer consumer)
        {
            consumer.Use(this);
        }

        protected bool Equals(SimpleRouteDescription other)
        {
            // Equality compares Description by ordinal string rules, along with Category and
            // Active.
            return string.Equals(Description, other.Description) && Category == other.Category && Active == other.Active;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SimpleRouteDescription) obj);
        }

        public override int GetHashCode()
        {
            // Each field is mixed in as hash times 397 XOR field. With a null Description, a
            // Category of numeric value 2, a null Key and Active true, the steps give 0, then 2,
            // then 794, then 315218 XOR 1, which is 315219.
            var hashCode = (Description != null ? Description.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (int) Category;
            hashCode = (hashCode * 397) ^ (Key != null ? Key.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^  Active.GetHashCode();
            return hashCode;
        }
    }
}
