using Newtonsoft.Json.Linq;

namespace Milaro.Core.Common;

/// <summary>
/// Turns a received argument (a JSON token or a plain value) into the route's parameter type.
/// </summary>
public class JObjectMapper<T> : IObjectMapper
{
    public object Map(object o) =>
        o == null ? default(T) : (o as JToken ?? JToken.FromObject(o)).ToObject<T>();
}
