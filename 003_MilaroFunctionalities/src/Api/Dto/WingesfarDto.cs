/*
 * Carries one string, read from and written to JSON under the lowercase name content.
 */
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto
{
    public class WingesfarDto
    {
        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
