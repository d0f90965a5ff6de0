/*
 * Supplies a single route description on request; the call takes no input.
 */
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public interface IRouteDescriptionProvider
{
    IRouteDescription Provide();
}
