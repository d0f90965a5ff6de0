/*
 * Download progress callback: percent done, bytes received, total bytes expected.
 */
namespace MilaRo.Common
{
    public delegate void ReleasePackageDownloadProgressChangedHandler(int percent, long bytesReceived, long totalBytesToReceive);
}
