/*
 * JSON contracts for an update command and its package references, with camelCase property names.
 */
using Newtonsoft.Json;

namespace Milaro.Core.Update;

public class AgentUpdateCommand
{
    [JsonProperty("currentReplicaId")] public int CurrentReplicaId { get; set; }

    /// <summary>
    /// This property has a getter only, so it is always written out with this fixed value. When the
    /// JSON is read back, any incoming value for it is ignored.
    /// </summary>
    [JsonProperty("command")] public string Command { get; } = "update-to-v2";

    [JsonProperty("sourceFolder")] public string SourceFolder { get; set; }

    [JsonProperty("sourceVersion")] public string SourceVersion { get; set; }

    [JsonProperty("targetVersion")] public string TargetVersion { get; set; }

    [JsonProperty("destinationBase")] public string DestinationBase { get; set; }

    [JsonProperty("packages")] public List<AgentPackageRef> Packages { get; set; }
}

/// <summary>
/// Package entry that pairs a name with a local path.
/// </summary>
public class AgentPackageRef
{
    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("localPath")] public string LocalPath { get; set; }
}
