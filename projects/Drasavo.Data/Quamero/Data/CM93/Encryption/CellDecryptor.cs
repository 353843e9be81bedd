/*
 * Decrypts a single cell dataset in memory through the native DecryptDataset call. Permit, cell
 * name and exchange-set path are encoded as UTF-8 once in the constructor. Decrypt copies the
 * input into a MemoryStream sized to the input, hands its backing buffer to the native call and
 * returns that stream rewound. A nonzero result disposes the stream and throws
 * InvalidDataException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Quamero.Data.CM93.Encryption
{
    public class CellDecryptor : IDecryptor
    {
        private readonly OEMProcesses.CM93SystemId _systemId;
        private readonly byte[] _permit;
        private readonly byte[] _cell;
        private readonly byte[] _exchangeSetPath;

        // CMGBaseEx.dll cannot be had: stubs/CMGBaseEx stands in (refuses).
        static Int32 DecryptDataset(
            byte[] systemid, 
            Int32 systemLength, 
            byte[] cellLicense, 
            byte[] cellName, 
            byte[] database, 
            Int64 databaseLen,
            byte[] datasetBuffer, 
            Int64 datasetBufferLen) => global::CMGBaseEx.NativeMethods.DecryptDataset(systemid, systemLength, cellLicense, cellName, database, databaseLen, datasetBuffer, datasetBufferLen);
        
        /// <summary>
        /// Unlike AreaDecryptor, this takes no area code.
        /// </summary>
        public CellDecryptor(OEMProcesses.CM93SystemId systemId, string exchangeSetPath, string cellName, string permit)
        {
            _systemId = systemId;
            _exchangeSetPath = Encoding.UTF8.GetBytes(exchangeSetPath);
            _cell = Encoding.UTF8.GetBytes(cellName);
            _permit = Encoding.UTF8.GetBytes(permit);
        }

        public Stream Decrypt(Stream input)
        {
            // The capacity is preset to input.Length, so the backing array normally matches the
            // data length exactly. This needs an input that reports Length, and a length above
            // int.MaxValue does not fit the cast.
            var ms = new MemoryStream((int)input.Length);
            try
            {
                input.CopyTo(ms);
                var systemIdBytes = _systemId.IdBytes;
                var buffer = ms.GetBuffer();
                // When capacity matched the input, buffer.Length equals the data length, so the
                // native call sees exactly the copied bytes.
                var result = DecryptDataset(systemIdBytes, systemIdBytes.Length, _permit, _cell, _exchangeSetPath, _exchangeSetPath.Length, buffer, buffer.Length);

                if (result != 0)
                {
                    // The native result code is kept in the message so the failure can be told
                    // apart.
                    throw new InvalidDataException($"Error decrypting content. Error code: {result}");
                }
            }
            catch
            {
                // Disposed before rethrowing so no partly processed stream escapes; on success
                // ownership passes to the caller.
                ms.Dispose();
                throw;
            }

            // Rewound for reading from the start; the input is left open.
            ms.Position = 0;
            return ms;
        }
    }
}
