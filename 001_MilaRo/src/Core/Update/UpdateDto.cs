/*
 * JSON shape that pairs a version with its download path.
 */
using Newtonsoft.Json;

namespace Milaro.Core.Update;

public class UpdateDto
{
    [JsonProperty("version")] public string Version { get; set; }

    [JsonProperty("downloadPath")] public string DownloadPath { get; set; }
}
