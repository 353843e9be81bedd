/*
 * Turns a raw stream into readable content in two optional stages. First it decrypts with the
 * injected IDecryptor, then, if the data is a ZC container, it inflates it into a new
 * MemoryStream. Each replaced stream is closed once its successor exists. On error the current
 * stream is closed before the exception propagates, so the caller owns only the returned stream.
 */
using System;
using System.IO;
using Quamero.Data.CM93.Data;

namespace Quamero.Data.CM93.Encryption
{
    public class Extractor
    {
        readonly IDecryptor decryptor;
        public Extractor(IDecryptor decryptor)
        {
            this.decryptor = decryptor;
        }

        /// <summary>
        /// Factory for an Extractor that decrypts with IDEADecryptor.
        /// </summary>
        public static Extractor IDEAExtractor()
        {
            return new Extractor(new IDEADecryptor());
        }
        
        public Stream Extract(Stream input, bool decrypt = true, bool? compressed = null)
        {
            Stream decrypted = input;
            try
            {
                if (decrypt)
                {
                    decrypted = decryptor.Decrypt(input);
                }

                // A null compressed probes the data with ZCInflator.IsZCFile; true or false forces
                // the choice without probing.
                if (compressed ?? ZCInflator.IsZCFile(decrypted))
                {
                    var zcFile = new ZCInflator(decrypted);
                    // The output is sized up front to the uncompressed length the ZC data
                    // declares.
                    var outStream = new MemoryStream(zcFile.UncompressedLength);
                    zcFile.ExtractAndVerifyContent(outStream);
                    outStream.Position = 0;
                    // When decrypt is false, decrypted is still the caller's input, so this closes
                    // the caller's stream as well.
                    decrypted.Close();
                    decrypted = outStream;
                }
                return decrypted;
            }
            catch (Exception)
            {
                // Closes whatever stream is current, which is the caller's input if decryption was
                // off or threw before assignment.
                decrypted?.Close();
                throw;
            }
        }
    }
}
