/*
 * Contract for loading plugins first and then collecting the routes the loaded plugins expose.
 */
using Milaro.PluginBase.Routing;

namespace Milaro.Functionalities.Plugin
{
    public interface IPluginHost
    {
        IPluginHost LoadPlugins();
        IEnumerable<PluginRoute> GetRoutes();
    }
}
