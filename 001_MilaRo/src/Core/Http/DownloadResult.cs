/*
 * Holds downloaded bytes. GetBytes hands out the same array it stores, and SaveTo writes the bytes
 * to a file, overwriting any existing one.
 */
using System.IO;

namespace Milaro.Core.Http
{
    public class DownloadResult
    {
        private readonly byte[] _bytes;

        public DownloadResult(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] GetBytes()
        {
            return _bytes;
        }

        public void SaveTo(string zipFilename)
        {
            File.WriteAllBytes(zipFilename, _bytes);
        }
    }
}
