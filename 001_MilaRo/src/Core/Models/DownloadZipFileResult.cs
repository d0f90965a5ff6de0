/*
 * Update result that carries the path of a downloaded archive.
 */
using Milaro.Core.Contracts;

namespace Milaro.Core.Models;

public class DownloadZipFileResult : IDhcZipDownloadResult
{
    public string ArchivePath { get; set; }
}
