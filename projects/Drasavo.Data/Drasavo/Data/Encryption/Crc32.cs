using System.Security.Cryptography;

namespace Drasavo.Data.Encryption
{
    /// <summary>
    /// The IEEE 802.3 CRC-32 that S-63 uses for cell and permit checks, as a HashAlgorithm. The
    /// checksum itself comes from System.IO.Hashing; CrcValue holds the last result.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        System.IO.Hashing.Crc32 crc = new System.IO.Hashing.Crc32();

        public Crc32()
        {
            HashSizeValue = 32;
        }

        public uint CrcValue { get; private set; }

        public override void Initialize()
        {
            crc.Reset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            crc.Append(new System.ReadOnlySpan<byte>(array, ibStart, cbSize));
        }

        /// <summary>
        /// The hash bytes are big-endian, the order of the CRC's hex text.
        /// </summary>
        protected override byte[] HashFinal()
        {
            CrcValue = crc.GetCurrentHashAsUInt32();
            crc.Reset();
            return new[] { (byte)(CrcValue >> 24), (byte)(CrcValue >> 16), (byte)(CrcValue >> 8), (byte)CrcValue };
        }
    }
}
