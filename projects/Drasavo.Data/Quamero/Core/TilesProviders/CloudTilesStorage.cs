/*
 * Stores map tiles in S3 behind the synchronous ITilesStorage interface, using the TILES bucket of
 * an S3Service built from the given keys. Get blocks on an async download and returns the object
 * bytes or null. Put returns the generated bytes at once and uploads them in the background. Keys
 * come from TilePath as z/x/y.extension.
 */
using Quamero.Core.AWS.S3;
using Quamero.Core.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quamero.Core.TilesProviders
{
    public class CloudTilesStorage : ITilesStorage
    {
        private readonly S3Service _S3;

        public CloudTilesStorage(string accessKey, string secretKey)
        {
            _S3 = new S3Service(accessKey, secretKey);
        }

        public byte[] Get(string key)
        {
            // Blocks the calling thread on .Result until the download finishes.
            return GetAsync(key).Result;
        }

        async Task<byte[]> GetAsync(string key)
        {
            try
            {
                var res = await _S3.TILES.GetObjectAsync(key);
                if(res != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        await res.ResponseStream.CopyToAsync(ms);
                        return ms.ToArray();
                    }
                }
                // A null response returns null, and so does any exception, which is printed first.
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        public byte[] Put(string key, Action<Stream> writer, Action<string> postWrite = null)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    writer(stream);
                    var bytes = stream.ToArray();
                    // Fire-and-forget upload: Put does not wait, so a caller can get bytes for a
                    // tile that is not stored yet. postWrite receives the key only after
                    // UploadObjectAsync returns true. The upload reads its own MemoryStream over
                    // the copied bytes, because the outer stream is disposed when Put returns.
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            using (var uploadStream = new MemoryStream(bytes))
                            {
                                if (await _S3.TILES.UploadObjectAsync(uploadStream, key))
                                    postWrite?.Invoke(key);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    });

                    return bytes;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        public string TilePath(int z, int x, int y, string extension)
        {
            // Uses forward slashes for object keys, so (3, 4, 5, "png") gives 3/4/5.png.
            return $"{z}/{x}/{y}.{extension}";
        }

        public bool Exists(string key)
        {
            // Reports false for every key without contacting S3.
            return false;
        }
    }
}
