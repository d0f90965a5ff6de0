/*
 * Extracts a zip archive into a folder, replacing any files already there.
 */
using System.IO.Compression;

namespace Milaro.Core;

public static class Zip
{
    public static void UnzipTo(string zipFilename, string destinationFolder) =>
        ZipFile.ExtractToDirectory(zipFilename, destinationFolder, overwriteFiles: true);
}
