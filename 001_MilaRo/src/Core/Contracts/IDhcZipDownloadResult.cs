namespace Milaro.Core.Contracts
{
    /// <summary>
    /// Describes the response of DH client for a zip file download.
    /// </summary>
    public interface IDhcZipDownloadResult
    {
        /// <summary>
        /// Location of the downloaded archive.
        /// </summary>
        string ArchivePath { get; set; }

    }
}
