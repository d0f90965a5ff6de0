using MilaRo.Core.Communication;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.PluginBase.Routing;

namespace Milaro.Functionalities.Plugin
{
    /// <summary>
    /// Connects the plugin host to the router: every plugin route is registered and described with
    /// its description callback translated into core types.
    /// </summary>
    public static class PluginRoutes
    {
        public static DhRoute RegisterPluginRoutes(this DhRoute dhRoute, IPluginHost pluginHost)
        {
            // ToList takes all routes before registration begins, so each plugin's GetRoutes runs
            // once here.
            pluginHost
                .LoadPlugins()
                .GetRoutes()
                .ToList()
                .ForEach(pluginRoute => dhRoute
                    .Route(
                        key: pluginRoute.Key,
                        work: pluginRoute.Work)
                    .DescribeRoute(
                        description: pluginRoute.Description,
                        category: pluginRoute.Category,
                        options: Adapt(pluginRoute.GetDescription)));

            return dhRoute;
        }

        /// <summary>
        /// A null callback stays null, so the route gets no option description. Otherwise the core
        /// description is copied into a plugin one, the key becomes a string, and the plugin's
        /// answer is mapped back.
        /// </summary>
        private static Func<SimpleRouteDescription, IRouteDescription?>? Adapt(Func<PluginSimpleRouteDescription, IPluginRouteDescription?>? getDescription)
        {
            if (getDescription != null)
            {
                return (description) =>
                {
                    var pluginResult = getDescription(new PluginSimpleRouteDescription()
                    {
                        Active = description.Active,
                        Category = description.Category,
                        Description = description.Description,
                        Key = description.Key.ToString()
                    });

                    // Order matters: the error and device-name cases have to be checked before the
                    // plain description case, which would also match them if they derive from it.
                    // Unknown result types and null map to null.
                    return pluginResult switch
                    {
                        PluginDeviceNamesDescriptionError d => new DeviceNamesDescriptionError(description: Adapt(d), error: Adapt(d.Error)),
                        PluginDeviceNamesRouteDescription r => new DeviceNamesRouteDescription(description: Adapt(r), devices: r.DeviceNames?.Select(Adapt).ToList()),
                        PluginSimpleRouteDescription d => Adapt(d),
                        _ => null
                    };
                };
            }

            return null;
        }
        
        /// <summary>
        /// The string key is parsed back into a DhRouteKey; a key the plugin cannot give in
        /// parsable form makes this step fail.
        /// </summary>
        private static SimpleRouteDescription? Adapt(this IPluginRouteDescription? pluginRouteDescription)
        {
            if(pluginRouteDescription != null)
            {
                return new SimpleRouteDescription()
                {
                    Description = pluginRouteDescription.Description,
                    Category = pluginRouteDescription.Category,
                    Key = DhRouteKey.Parse(pluginRouteDescription.Key),
                    Active = pluginRouteDescription.Active,
                };
            }

            return null;
        }

        /// <summary>
        /// Null input gives null, so a missing error stays missing.
        /// </summary>
        private static DeviceError? Adapt(this PluginDeviceError pluginDeviceError)
        {
            if(pluginDeviceError != null)
            {
                return new DeviceError()
                {
                    Message = pluginDeviceError.Message
                };
            }

            return null;
        }

        /// <summary>
        /// Null entries in a device list turn into null entries in the core list.
        /// </summary>
        private static DeviceName? Adapt(this PluginDeviceName pluginDeviceName)
        {
            if(pluginDeviceName != null)
            {
                return new DeviceName(pluginDeviceName.Name);
            }

            return null;
        }
    }
}
