using System.IO;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// Opens chart and data files for reading; other readers may have the same file open.
    /// </summary>
    public static class FileOpener
    {
        public static FileStream Read(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
