/*
 * Holds header fields and buffers shared by shapefile readers, along with static helpers that move
 * 32-bit integers and doubles between values and byte arrays. The BigEndian helpers order bytes
 * most significant first. Write32BitInt and WriteDouble keep the order that BitConverter gives.
 */
using System;
using System.Text;
using System.IO;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    public class ByteLengths
    {
        public const Int32 FileHeader = 100;
        public const Int32 RecordHeader = 8;
        public const Int32 RecordBounds = 32;

    }

    public abstract class ShapeFileAbstract
    {
        protected Int32 fileCode;
        /// <summary>
        /// Names ending in Words count 16-bit words, so the length in bytes is twice the value.
        /// </summary>
        protected Int32 fileLengthWords;
        protected Int32 fileVersion;
        protected Int32 shapeType;

        protected Int32 cShapeFileSignature = 9994; //0x0000270A

        protected Double minX;
        protected Double minY;
        protected Double maxX;
        protected Double maxY;

        protected Int32 recordNumber;
        protected Int32 recordLengthWords;

        protected Byte[] recordContent;
        protected Int32 readLengthWords;

        private Byte[] fileHeader = new Byte[ByteLengths.FileHeader];
        protected Byte[] recordHeader = new byte[ByteLengths.RecordHeader];

        protected ShapeFileAbstract()
        {
        }

        protected static Int32 recordHeaderLength = ByteLengths.RecordHeader;

        /// <summary>
        /// The File header read from the file being processed
        /// </summary>
        public  Byte[] FileHeader
        {
            get { return fileHeader; }
            set { fileHeader = value; }
        }

        public Int32 FileCode
        {
            get { return fileCode; }
        }

        public Int32 FileVersion
        {
            get { return fileVersion; }
        }

        public Int32 FileLength
        {
            get { return fileLengthWords; }
        }
        

        public ShapeType ShapeType
        {
            get { return (ShapeType)shapeType; }
        }

        /// <summary>
        /// Joins four bytes, most significant first: 00 00 27 0A gives 0x270A, which is 9994. A
        /// first byte of 0x80 or above sets the sign bit, so the result is negative. The array must
        /// hold offset+3.
        /// </summary>
        public static int ReadBigEndian32BitInt(Byte[] bytes, int offset)
        {
            int x1 = bytes[offset] << 24;
            int x2 = bytes[offset + 1] << 16;
            int x3 = bytes[offset + 2] << 8;
            int x4 = bytes[offset + 3];
            return x1 + x2 + x3 + x4;
        }

        /// <summary>
        /// Reverses the bytes from BitConverter.GetBytes. When BitConverter.IsLittleEndian is true
        /// this puts the most significant byte first, so 9994 is written as 00 00 27 0A.
        /// </summary>
        public static void WriteBigEndian32BitInt(byte[] buff, int offset, int int32)
        {

            byte[] bytes = BitConverter.GetBytes(int32);

            byte b4 = bytes[3];
            byte b3 = bytes[2];
            byte b2 = bytes[1];
            byte b1 = bytes[0];

            buff[offset] = b4;
            buff[offset + 1] = b3;
            buff[offset + 2] = b2;
            buff[offset + 3] = b1;
        }

        /// <summary>
        /// Copies the four bytes in BitConverter order, with no reversal, and returns them. buff
        /// needs room up to offset+3.
        /// </summary>
        public static byte[] Write32BitInt(byte[] buff, int offset, int int32)
        {

            byte[] bytes = BitConverter.GetBytes(int32);

            for (int i = 0; i < 4; i++)
            {
                buff[offset + i] = bytes[i];
            }
            return bytes;
        }
        /// <summary>
        /// Works the same way for a double but copies eight bytes, so buff needs eight free bytes
        /// from offset.
        /// </summary>
        public static byte[] WriteDouble(byte[] buff, int offset, double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            for (int i = 0; i < bytes.Length; i++)
            {
                buff[offset + i] = bytes[i];
            }
            return bytes;
        }
    }
}
