/*
 * Decrypts an area (collection) dataset in memory through the native DecryptDatasetCollection
 * call. The constructor encodes the exchange-set path, cell name and permit as UTF-8 once. Decrypt
 * copies the whole input into a MemoryStream, passes that stream's backing buffer to the native
 * call and returns the same stream, rewound. A nonzero result disposes the stream and throws
 * InvalidDataException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Quamero.Data.CM93.Encryption
{
    public class AreaDecryptor : IDecryptor
    {
        private readonly OEMProcesses.CM93SystemId _systemId;
        private readonly byte[] _permit;
        private readonly byte[] _cell;
        private readonly byte[] _exchangeSetPath;
        private readonly uint _areaId;

        // CMGBaseEx.dll cannot be had: stubs/CMGBaseEx stands in (refuses).
        static Int32 DecryptDatasetCollection(
            byte[] systemid, 
            Int32 systemLength, 
            byte[] collectionLicense, 
            byte[] cellName, 
            UInt32 collectionCode, 
            byte[] database, 
            Int64 databaseLen, 
            byte[] datasetBuffer, 
            Int64 datasetBufferLen) => global::CMGBaseEx.NativeMethods.DecryptDatasetCollection(systemid, systemLength, collectionLicense, cellName, collectionCode, database, databaseLen, datasetBuffer, datasetBufferLen);
        
        /// <summary>
        /// areaId is passed to the native call as the collection code; the byte arrays built here
        /// are reused by every Decrypt call.
        /// </summary>
        public AreaDecryptor(OEMProcesses.CM93SystemId systemId, string exchangeSetPath, string cellName, string permit, uint areaId)
        {
            _systemId = systemId;
            _exchangeSetPath = Encoding.UTF8.GetBytes(exchangeSetPath);
            _cell = Encoding.UTF8.GetBytes(cellName);
            _permit = Encoding.UTF8.GetBytes(permit);
            _areaId = areaId;
        }

        public Stream Decrypt(Stream input)
        {
            // No initial capacity is given, so the buffer grows during CopyTo and can end up
            // larger than the copied data.
            var ms = new MemoryStream();
            try
            {
                input.CopyTo(ms);
                var systemIdBytes = _systemId.IdBytes;
                // GetBuffer returns the whole backing array, and its full Length is passed rather
                // than ms.Length. For example, 100 bytes copied into a default MemoryStream leave
                // a 256-byte array, so all 256 bytes are handed to the native call.
                var buffer = ms.GetBuffer();
                var result = DecryptDatasetCollection(systemIdBytes, systemIdBytes.Length, _permit, _cell, _areaId, _exchangeSetPath, _exchangeSetPath.Length, buffer, buffer.Length);

                if (result != 0)
                {
                    throw new InvalidDataException($"Error decrypting content. Error code: {result}");
                }
            }
            catch
            {
                // On any failure the stream is disposed before rethrowing, so the caller never
                // receives a partly processed stream; on success the caller owns it.
                ms.Dispose();
                throw;
            }

            // Rewound so readers start at the first byte; the input stream is left open at its
            // end.
            ms.Position = 0;
            return ms;
        }
    }
}
