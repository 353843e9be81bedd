using System.IO;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// Copies a directory with all its files and subdirectories; files already in the target are
    /// overwritten.
    /// </summary>
    public static class DirectoryCopy
    {
        public static void Copy(string sourceDir, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                Copy(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
            }
        }
    }
}
