using System.IO;
using System.IO.Compression;
using System.Text;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// GZip for JSON strings sent to and from the web services (UTF-8 text).
    /// </summary>
    public static class Zip
    {
        public static byte[] ZipString(string text)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Bytes after the end of the compressed data (such as the unused tail of a MemoryStream
        /// buffer) are ignored.
        /// </summary>
        public static string UnzipString(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }
}
