using System;
using System.IO;

namespace Quamero.Data.CM93.Encryption
{
    /// <summary>
    /// Stand-in for the CM93 "ZC" decompression: its format is described nowhere in the tree, so every
    /// file is reported as not compressed and inflating one is refused.
    /// </summary>
    public class ZCInflator
    {
        public ZCInflator(Stream input)
        {
            throw new NotSupportedException("ZC decompression is not available");
        }

        public int UncompressedLength => 0;

        // --- Stand-in

        public static bool IsZCFile(Stream input)
        {
            return false;
        }

        public void ExtractAndVerifyContent(Stream output)
        {
            throw new NotSupportedException("ZC decompression is not available");
        }
    }
}
