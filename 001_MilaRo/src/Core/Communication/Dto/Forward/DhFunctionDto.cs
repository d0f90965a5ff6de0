/*
 * Identifies a function by domain, type and name, with value equality over all three. The two
 * constants are fixed name strings that this class itself never reads.
 */
using System;

namespace MilaRo.Core.Communication.Dto.Forward
{
    public class DhFunctionDto
    {
        public const string Success = "onSuccess";
        public const string Error = "onError";

        /// <summary>
        /// Fields start as empty strings, not null, so two default instances are equal and hash
        /// alike; a setter may still assign null, which the hash counts as 0.
        /// </summary>
        public DhFunctionDto()
        {
            Domain = string.Empty;
            Type = string.Empty;
            Name = string.Empty;
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive here, so "Foo" and "foo" do not match.
        /// </summary>
        protected bool Equals(DhFunctionDto other)
        {
            return string.Equals(Domain, other.Domain) && string.Equals(Type, other.Type) && string.Equals(Name, other.Name);
        }

        public override string ToString()
        {
            return $"{nameof(Domain)}: {Domain}, {nameof(Type)}: {Type}, {nameof(Name)}: {Name}";
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DhFunctionDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Domain != null ? Domain.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Type != null ? Type.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }

        public string Domain { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
    }
}
