using System;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Drasavo.Data.Tests.Part002
{
    /// <summary>
    /// Builds S-63 test data the way a data server does: cell permits for a test HW_ID.
    /// </summary>
    static class S63TestData
    {
        public const string HwId = "12345";
        public static readonly byte[] CK1 = { 0xC1, 0xCB, 0x51, 0x8E, 0x9C };
        public static readonly byte[] CK2 = { 0x42, 0x15, 0x71, 0xCC, 0x66 };

        public static byte[] Blowfish(byte[] key, byte[] data, bool encrypt)
        {
            var engine = new BlowfishEngine();
            engine.Init(encrypt, new KeyParameter(key));
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i += 8) engine.ProcessBlock(data, i, result, i);
            return result;
        }

        /// <summary>
        /// An S-63 encrypted file: the data zipped as one entry, then Blowfish-encrypted with the
        /// key in 8-byte blocks.
        /// </summary>
        public static byte[] EncryptCell(byte[] cell, byte[] key, string entryName = "GB5X01NE.000")
        {
            var zip = new System.IO.MemoryStream();
            using (var archive = new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry(entryName).Open())
                entry.Write(cell, 0, cell.Length);
            var plain = zip.ToArray();
            return Blowfish(key, Pad(plain, 0, (plain.Length + 7) / 8 * 8), true);
        }

        public static byte[] Pad(byte[] value, byte pad, int length = 8) => value.Concat(Enumerable.Repeat(pad, length - value.Length)).ToArray();

        // S-63 cell permit: cell name, expiry, ECK1, ECK2 (keys padded with 0x03, encrypted with
        // HW_ID6 = HW_ID plus its first byte), ECS (CRC-32 of the first 48 characters, big-endian,
        // padded with 0x04, encrypted with HW_ID6).
        public static string MakePermit(string cell, string expiry, string hwId = HwId)
        {
            byte[] hw6 = Encoding.ASCII.GetBytes(hwId + hwId[0]);
            string text = cell + expiry + Convert.ToHexString(Blowfish(hw6, Pad(CK1, 3), true)) + Convert.ToHexString(Blowfish(hw6, Pad(CK2, 3), true));
            uint crc = System.IO.Hashing.Crc32.HashToUInt32(Encoding.ASCII.GetBytes(text));
            byte[] crcBytes = { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
            return text + Convert.ToHexString(Blowfish(hw6, Pad(crcBytes, 4), true));
        }
    }
}
