/*
 * Visitor over route descriptions, with one Use overload each for device-name, simple and
 * device-name error descriptions.
 */
using Milaro.Core.Models;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public interface IRouteDescriptionConsumer
{
    void Use(DeviceNamesRouteDescription routeDescription);

    void Use(SimpleRouteDescription routeDescription);

    void Use(DeviceNamesDescriptionError routeDescription);
}
