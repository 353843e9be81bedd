// Stand-in for the native CMGBaseEx.dll (CM93 IDEA decryption, licensed data-set decryption and user key
// export), which cannot be had. Every entry point refuses: it returns a non-zero error code and
// leaves the buffer untouched, so no protected CM93 data is ever decrypted and no user key is made.
using System;

namespace CMGBaseEx
{
    public static class NativeMethods
    {
        // --- Error code returned by every entry point

        public const int NotAvailable = -1;

        public static int IDEADecrypt(byte[] buffer, long bufferSize)
        {
            return NotAvailable;
        }

        public static Int32 DecryptDataset(byte[] systemid, Int32 systemLength, byte[] cellLicense, byte[] cellName,
            byte[] database, Int64 databaseLen, byte[] datasetBuffer, Int64 datasetBufferLen)
        {
            return NotAvailable;
        }

        public static Int32 DecryptDatasetCollection(byte[] systemid, Int32 systemLength, byte[] collectionLicense,
            byte[] cellName, UInt32 collectionCode, byte[] database, Int64 databaseLen, byte[] datasetBuffer,
            Int64 datasetBufferLen)
        {
            return NotAvailable;
        }

        public static Int32 ExportUserKey(byte[] systemid, Int32 systemLength, byte[] userKeyFileData,
            out Int32 userKeyFileDataLen)
        {
            userKeyFileDataLen = 0;
            return NotAvailable;
        }
    }
}
