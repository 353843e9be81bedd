/*
 * Caches tiles as files under a root directory, keyed by the relative paths from TilePath. Put
 * writes through a uniquely named temporary file and renames it into place, and Get returns null
 * for a missing file. GetOrPut combines the two, so a tile is produced only when it is not already
 * on disk.
 */
using System;
using System.IO;
using Quamero.Core.Interfaces;

namespace Quamero.Core.TilesProviders
{
    public class FileTilesStorage : ITilesStorage
    {
        private readonly string _cacheDir;

        public FileTilesStorage(string cacheDir)
        {
            _cacheDir = cacheDir;
        }

        public byte[] Get(string key)
        {
            var path = GetPath(key);
            if (File.Exists(path))
                return File.ReadAllBytes(path);
            return null;
        }

        public bool Exists(string key)
        {
            return File.Exists(GetPath(key));
        }

        public byte[] Put(string key, Action<Stream> writer, Action<string> postWrite = null)
        {
            var path = GetPath(key);

            try
            {
                var file = new FileInfo(path);
                // An IOException while creating the folder is ignored. If the folder still does
                // not exist, the OpenWrite below fails instead.
                if (!Directory.Exists(file.DirectoryName)) 
                    Directory.CreateDirectory(file.DirectoryName);
            }
            catch (IOException)
            {
            }

            // The GUID suffix stops concurrent writers of the same key from sharing a temp file,
            // and readers never see a half-written tile at path.
            var tempFile = $"{path}-{Guid.NewGuid().ToString()}";
            using (var stream = File.OpenWrite(tempFile))
            {
                writer(stream);
            }

            try
            {
                // File.Move throws IOException when path already exists, for example when another
                // Put for the same key finished first. In that case the temp copy is deleted,
                // postWrite is skipped and the existing file is read back.
                File.Move(tempFile, path);
                postWrite?.Invoke(path);
            }
            catch (IOException)
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }

            return File.ReadAllBytes(path);
        }

        public byte[] GetOrPut(string key, Action<Stream> writer)
        {
            var res = Get(key);
            if (res != null)
                return res;

            return Put(key, writer);
        }

        public string TilePath(int z, int x, int y, string extension)
        {
            // The separator between z and x is always a backslash, while Path.Combine adds the
            // platform separator before y. On Windows, (3, 4, 5, "png") gives 3\4\5.png.
            var folder = string.Format("{0}\\{1}", z, x);
            return Path.Combine(folder, string.Format("{0}.{1}", y, extension));
        }

        string GetPath(string internalPath) => Path.Combine(_cacheDir, internalPath);

    }
}
