/*
 * Supplies an update record whose version and path are both empty.
 */
namespace Milaro.Core.Update;

public static class UpdateHelper
{
    public static UpdateDto RetrieveLastUpdateDto() =>
        new()
        {
            DownloadPath = string.Empty,
            Version = string.Empty,
        };
}
