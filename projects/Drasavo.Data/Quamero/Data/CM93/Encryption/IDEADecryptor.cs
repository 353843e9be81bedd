/*
 * Decrypts a whole stream with the native IDEA routine. The input is copied into a MemoryStream
 * sized to input.Length, the backing buffer is passed to the native call, and the stream is
 * returned rewound. A nonzero result disposes the stream and throws InvalidDataException.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Quamero.Data.CM93.Encryption
{
    public class IDEADecryptor : IDecryptor
    {
        // CMGBaseEx.dll cannot be had: stubs/CMGBaseEx stands in (refuses).
        static int IDEADecrypt(byte[] buffer, long bufferSize) => global::CMGBaseEx.NativeMethods.IDEADecrypt(buffer, bufferSize);
        
        public Stream Decrypt(Stream input)
        {
            // Presetting the capacity keeps the backing array the same length as the data; the
            // input must report Length.
            var ms = new MemoryStream((int)input.Length);
            try
            {
                input.CopyTo(ms);
                var decryptBuffer = ms.GetBuffer();
                var result = IDEADecrypt(decryptBuffer, decryptBuffer.Length);
                if (result != 0)
                {
                    throw new InvalidDataException($"Error decrypting content. IDEA result: {result}");
                }
            }
            catch
            {
                // Disposed before rethrowing so only a fully processed stream reaches the caller.
                ms.Dispose();
                throw;
            }

            ms.Position = 0;
            return ms;
        }
    }
}
