/*
 * Contract for turning one object into another, with both the input and the result typed only as
 * object.
 */
namespace Milaro.Core.Common;

public interface IObjectMapper
{
    object Map(object o);
}
