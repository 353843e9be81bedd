/*
 * Picks a reader for 1-, 2- or 4-byte integers, signed or unsigned, either from an indicator code
 * 0, 1 or 2 or from a byte size. It returns shared static instances. Every read widens to long, so
 * callers can handle all widths the same way.
 */
using System;
using System.IO;

namespace Quamero.Data.CM93.Decoding
{
    public class VariDecoder
    {
        /// <summary>
        /// Shared instances: MaxRecords and Read have public setters, so changing one affects every
        /// caller that gets that instance.
        /// </summary>
        public static readonly VariDecoder U8 =  new VariDecoder { ByteCount = 1, MaxRecords = 256, Read = ReadU8, };
        public static readonly VariDecoder U16 = new VariDecoder { ByteCount = 2, MaxRecords = 65536, Read = ReadU16, };
        public static readonly VariDecoder U32 = new VariDecoder { ByteCount = 4, MaxRecords = 1, Read = ReadU32, };
        public static readonly VariDecoder S8 =  new VariDecoder { ByteCount = 1, MaxRecords = 256, Read = ReadS8, };
        public static readonly VariDecoder S16 = new VariDecoder { ByteCount = 2, MaxRecords = 65536, Read = ReadS16, };
        public static readonly VariDecoder S32 = new VariDecoder { ByteCount = 4, MaxRecords = 1, Read = ReadS32, };

        /// <summary>
        /// E.g. FromIndicator(1, true) returns S16; indicator 3 throws InvalidDataException.
        /// </summary>
        public static VariDecoder FromIndicator(uint indicator, bool isSigned = false)
        {
            switch (indicator)
            {
                case 0:
                    return isSigned ? S8 : U8;
                case 1:
                    return isSigned ? S16 : U16;
                case 2:
                    return isSigned ? S32 : U32;
                default:
                    throw new InvalidDataException($"Unknown type identifier {indicator} / {isSigned}");
            }
        }

        /// <summary>
        /// Only sizes 1, 2 and 4 are accepted; 3 or 8 throws InvalidDataException.
        /// </summary>
        public static VariDecoder FromBytes(int byteSize, bool isSigned = false)
        {
            switch (byteSize)
            {
                case 1:
                    return isSigned ? S8 : U8;
                case 2:
                    return isSigned ? S16 : U16;
                case 4:
                    return isSigned ? S32 : U32;
                default:
                    throw new InvalidDataException($"Unknown type identifier {byteSize} / {isSigned}");
            }
        }

        public int ByteCount { get; private set; }
        public uint MaxRecords { get; set; }
        public Func<BinaryReader, long> Read { get; set; }

        /// <summary>
        /// Casts the long back to uint; in the default unchecked context an S8 byte of -1 becomes
        /// 4294967295.
        /// </summary>
        public Func<BinaryReader, uint> UnsignedRead => r => (uint)Read(r);

        internal static long ReadU8(BinaryReader reader) => reader.ReadByte();
        internal static long ReadU16(BinaryReader reader) => reader.ReadUInt16();
        internal static long ReadU32(BinaryReader reader) => reader.ReadUInt32();
        /// <summary>
        /// Signed reads sign-extend into the long, so 0xFF from ReadS8 gives -1 while ReadU8 gives
        /// 255.
        /// </summary>
        internal static long ReadS8(BinaryReader reader) => reader.ReadSByte();
        internal static long ReadS16(BinaryReader reader) => reader.ReadInt16();
        internal static long ReadS32(BinaryReader reader) => reader.ReadInt32();

        public override string ToString() => $"Reader: {ByteCount} bytes";
    }
}
