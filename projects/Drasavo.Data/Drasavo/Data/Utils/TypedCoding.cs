/*
 * Copies raw bytes into typed arrays and back with Buffer.BlockCopy, which counts in bytes and
 * accepts only arrays of primitive types.
 */
using System;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Drasavo.Data.General;

namespace Drasavo.Data.Utils
{
    public static class TypedCoding
    {
        public static T[] FromBytes<T>(byte[] buffer, int offset, int nBytes)
        {
            // The element count is nBytes divided by the element size: 24 bytes of double give 3
            // elements.
            T[] coordList = new T[nBytes / Marshal.SizeOf(default(T))];
            Buffer.BlockCopy(buffer, offset, coordList, 0, nBytes);
            return coordList;
        }

        public static byte[] ToBytes<T>(T[] buffer, int offset, int nItems)
        {
            var elementSize = Marshal.SizeOf(default(T));
            byte[] retVal = new byte[nItems * elementSize];
            // offset is a byte offset into the source array, while nItems counts elements.
            Buffer.BlockCopy(buffer, offset, retVal, 0, retVal.Length);
            return retVal;
        }
    }
}
