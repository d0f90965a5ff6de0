/*
 * Renders an object's public properties as indented text by reflection, one property per line.
 * Class-typed properties are recursed into with three more spaces per level, and a collection
 * object lists its elements. Property names given to the constructor have their plain values shown
 * as asterisks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Milaro.Core.Helpers
{
    public class ToStringProperties
    {
        private readonly List<string> _obscuredProperties;

        public ToStringProperties(List<string> obscuredProperties)
        {
            _obscuredProperties = obscuredProperties;
        }

        public ToStringProperties() : this(new List<string>())
        {
        }

        public string GetPropertiesInStringOf(object o, string tabs = "   ")
        {
            var properties = o.GetType().GetProperties();
            // Folds the properties in reflection order into one string. Take a non-collection
            // object with Name "A" and Age 3 and the default tabs: the result is a newline, three
            // spaces and "Name :  A", then the same for Age with 3.
            return properties.Aggregate("", (acc, prop) => CustomAggregator(acc, prop, o, tabs));
        }

        private string CustomAggregator(string acc, PropertyInfo prop, object o, string tabs)
        {
            // When o is a collection, the accumulated text is dropped at each step, so only the
            // text built for the last property survives, and that text lists the collection's
            // elements.
            var tab = o is ICollection ? "\n" + tabs : acc + "\n" + tabs + prop.Name + " : ";

            return tab + " " + (IsClass(prop) ? HandleClass(prop, o, tabs) : HandleNotClass(prop, o, tabs));
        }

        private object HandleNotClass(PropertyInfo prop, object o, string tabs)
        {
            // A collection of strings or values lists its elements as a collection of classes does.
            if (o is ICollection)
            {
                return HandleClass(prop, o, tabs);
            }

            return GetValue(prop, o);
        }

        private object GetValue(PropertyInfo prop, object o)
        {
            // Masking applies only on this path, so a class-typed property listed as obscured
            // still recurses and prints its contents.
            if(_obscuredProperties.Contains(prop.Name)){
                return "*********";
            }
            
            return prop.GetValue(o);
        }

        private object HandleClass(PropertyInfo prop, object o, string tabs)
        {
            ICollection collection = o as ICollection;
            if (collection != null)
            {
                return collection.Count > 0
                    ? ToStringListElements(collection, tabs)
                    : "Empty " + prop.PropertyType.Name;
            }

            // Recurses into nested properties with three more spaces of indent. A null nested
            // value prints as empty, as a null plain value does.
            var value = prop.GetValue(o);
            return value == null ? null : prop.Name + this.GetPropertiesInStringOf(value, tabs + "   ");
        }

        private object ToStringListElements(ICollection list, string tabs)
        {
            string result = string.Empty;
            foreach (var element in list)
            {
                result += element?.ToString() + "\n" + tabs;
            }

            return result;
        }

        private static bool IsClass(PropertyInfo prop)
        {
            // Strings are reference types but are treated as plain values here. Arrays and other
            // classes recurse, while numbers, enums and structs print directly.
            return prop.PropertyType.IsClass && prop.PropertyType != typeof(string);
        }
    }
}
