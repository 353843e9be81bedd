using System;
using System.IO;

namespace Quamero.SkiaUI.Utils.TilesProviders
{
    /// <summary>
    /// Disk cache that maps keys to relative paths under a cache directory.
    /// </summary>
    public class FileTilesStorage : ITilesStorage
    {
        private readonly string _cacheDir;

        public FileTilesStorage(string cacheDir)
        {
            _cacheDir = cacheDir;
        }


        /// <summary>
        /// Returns null when no file exists for the key.
        /// </summary>
        public byte[] Get(string key)
        {
            var path = GetPath(key);

            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        public bool Exists(string key)
        {
            return File.Exists(GetPath(key));
        }

        /// <summary>
        /// Writes to a uniquely named temp file, then moves it into place so readers never see a
        /// half-written tile.
        /// </summary>
        public byte[] Put(string key, Action<Stream> writer, Action<string> postWrite = null)
        {
            string path = GetPath(key);

            // Optimistically try to create the target directory
            try
            {
                var fi = new FileInfo(path);
                if (!Directory.Exists(fi.DirectoryName))
                {
                    Directory.CreateDirectory(fi.DirectoryName);
                }
            }

            // The directory may or may not have been created due to a race condition
            // We catch and continue here because the directory will still be there
            catch (IOException)
            {

            }

            // The GUID suffix keeps concurrent writers of the same key from sharing a temp file.
            var tempPath = $"{path}-{Guid.NewGuid()}";

            using (var fileStream = File.OpenWrite(tempPath))
            {
                writer(fileStream);
            }

            // If the move fails, for example because another writer got there first, the existing
            // file is kept and the temp file is removed.
            try
            {
                File.Move(tempPath, path);    
                if (postWrite != null)
                {
                    postWrite(path);
                }
            }
            catch (IOException)
            {
                // This error can be ignored as we were able to write a new temp file
                // and all should be well when it moves onto the cache destination.

                // An IO exception will only be thrown on conditions where the destination
                // already exists or is being written to; not important enough to do anything
                // about.

                // Clean up the temporary file as it wasn't moved into the cache path
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }

            // Reads back from the final path, so the caller gets whichever copy won the race.
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// A writer runs only on a cache miss.
        /// </summary>
        public byte[] GetOrPut(string key, Action<Stream> writer)
        {
            var result = Get(key);
            if (result != null)
            {
                return result;
            }
            return Put(key, writer);
        }

        public string TilePath(int z, int x, int y, string extension)
        {
            // Builds the relative path as z\x\y.ext with a backslash separator, for example
            // "3\5\7.png".
            return Path.Combine($"{z}\\{x}", $"{y}.{extension}");
        }

        private string GetPath(string internalPath)
        {
            return Path.Combine(_cacheDir, internalPath);
        }

    }

}
