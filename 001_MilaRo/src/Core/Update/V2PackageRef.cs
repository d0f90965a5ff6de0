/*
 * JSON contracts for one package in a version 2 update. Each package carries a name, a version, a
 * download URL, an md5 checksum and an operation type. It can also carry up to three script
 * entries named prepare, execute and finalize.
 */
using Newtonsoft.Json;

namespace Milaro.Core.Update;

public class V2PackageRef
{
    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("version")] public string Version { get; set; }

    [JsonProperty("download_url")] public string DownloadUrl { get; set; }

    [JsonProperty("md5sum")] public string Md5Sum { get; set; }

    [JsonProperty("operation_type")] public string OperationType { get; set; }

    [JsonProperty("scripts")] public V2PackageScripts Scripts { get; set; }
}

public class V2PackageScripts
{
    [JsonProperty("prepare")] public string Prepare { get; set; }

    [JsonProperty("execute")] public string Execute { get; set; }

    [JsonProperty("finalize")] public string Finalize { get; set; }
}
