/*
 * Identifies a route by domain, type and name, with value equality over all three and Parse to
 * build one from a dotted string.
 */
using System;
using System.Linq;

namespace Milaro.Core.Model;

public class DhRouteKey
{
    public DhRouteKey(string domain, string type, string name)
    {
        Domain = domain;
        Type = type;
        Name = name;
    }
    
    public string Domain { get; }
    public string Type { get; }
    public string Name { get; }

    #region Equality

    protected bool Equals(DhRouteKey other) =>
        string.Equals(Domain, other.Domain) &&
        string.Equals(Type, other.Type) &&
        string.Equals(Name, other.Name);

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((DhRouteKey)obj);
    }

    public override int GetHashCode() =>
        unchecked((((Domain != null ? Domain.GetHashCode() : 0)*397) ^ 
                   (Type != null ? Type.GetHashCode() : 0))*397) ^ 
                  (Name != null ? Name.GetHashCode() : 0);

    /// <summary>
    /// ReferenceEquals covers the both-null and same-instance cases; the object cast routes to the
    /// overriding Equals, so a null d2 gives false instead of reaching the protected overload,
    /// which would dereference it.
    /// </summary>
    public static bool Equals(DhRouteKey d1, DhRouteKey d2) =>
        ReferenceEquals(d1, d2) || (d1?.Equals((object)d2) ?? false);
    public static bool operator ==(DhRouteKey d1, DhRouteKey d2) => Equals(d1, d2);
    public static bool operator !=(DhRouteKey d1, DhRouteKey d2) => !Equals(d1, d2);
    public override string ToString() => $"{Domain}.{Type}.{Name}";

    /// <summary>
    /// The last two dot-separated tokens become type and name, and all earlier tokens, rejoined
    /// with dots, become the domain: "a.b.c.d" gives domain "a.b", type "c", name "d". Two tokens
    /// give a domain and a type with an empty name, and one token gives only a domain. Split always
    /// returns at least one token.
    /// </summary>
    public static DhRouteKey Parse(string domain)
    {
        var tokens = domain.Split('.');
        var tc = tokens.Length;

        var domainName = string.Empty;
        var typeName = string.Empty;
        var instanceName = string.Empty;

        if (tc >= 3)
        {
            instanceName = tokens[tc - 1];
            typeName = tokens[tc - 2];
            domainName = tokens
                .Take(tc - 2)
                .Aggregate("", (acc, token) => acc + "." + token)
                .Substring(1);
        }
        else if (tc == 2)
        {
            typeName = tokens[1];
            domainName = tokens[0];
        }
        else if (tc == 1)
        {
            domainName = tokens[0];
        }

        return new DhRouteKey(domainName, typeName, instanceName);
    }
    #endregion
}
