/*
 * Wraps a transport identifier string. It gives value equality with other TransportId instances,
 * and the == and != operators compare it against plain strings.
 */
using System;

namespace Milaro.Core.Model
{
    public class TransportId
    {
        public string Value { get; }
        
        public TransportId(string value)
        {
            Value = value;
        }

        public bool Equals(string stringValue)
        {
            return Value == stringValue;
        }

        /// <summary>
        /// Only the string overload exists, so == between two TransportId variables falls back to
        /// reference equality; use Equals to compare by value.
        /// </summary>
        public static bool operator ==(TransportId id, string stringValue)
        {
            return Equals(id, stringValue);
        }

        public static bool operator !=(TransportId id, string stringValue)
        {
            return !Equals(id, stringValue);
        }

        private static bool Equals(TransportId id, string stringValue)
        {
            // A null id never matches, even against a null string, while new TransportId("a") ==
            // "a" gives true.
            return id?.Equals(stringValue) ?? false;
        }

        protected bool Equals(TransportId other)
        {
            return string.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((TransportId) obj);
        }

        public override int GetHashCode()
        {
            return Value != null ? Value.GetHashCode() : 0;
        }
        
        public override string ToString()
        {
            return Value;
        }
    }
}
