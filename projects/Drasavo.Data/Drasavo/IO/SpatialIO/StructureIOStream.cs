using System.IO;

namespace Drasavo.IO.SpatialIO
{
    /// <summary>
    /// Opens the files the spatial structures (index files) are written to.
    /// </summary>
    public static class StructureIOStream
    {
        /// <summary>
        /// Creates or replaces the file, making its folder when missing.
        /// </summary>
        public static Stream OpenWrite(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            return File.Create(path);
        }
    }
}
