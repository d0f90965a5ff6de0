/*
 * JSON request for a version 2 update, with one core package and a list of plugin packages.
 */
using Newtonsoft.Json;

namespace Milaro.Core.Update;

public class V2UpdateRequestDto
{
    [JsonProperty("instance")] public string Instance { get; set; }

    [JsonProperty("version")] public string Version { get; set; }

    [JsonProperty("core_package")] public V2PackageRef CorePackage { get; set; }

    [JsonProperty("plugin_packages")] public List<V2PackageRef> PluginPackages { get; set; }
}
