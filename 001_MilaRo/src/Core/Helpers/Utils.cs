/*
 * Deletes a directory with all its contents, or a single file, and does nothing when the path does
 * not exist.
 */
using System.IO;

namespace Milaro.Core.Helpers
{
    public static class Utils
    {
        public static void CleanDirectory(string dir)
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        public static void CleanFile(string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

    }

}
