/*
 * Holds the four one-digit widths that end the leader and size each directory entry: field length
 * digits, field position digits, a reserved digit and tag characters. Leader.Decode reads the map
 * after the fixed leader bytes. DirectoryEntry uses its sizes to read and write entries.
 */
using System.IO;
using System.Text;

namespace Drasavo.Data.S57
{

    public class LeaderEntryMap
    {
        #region Class Constants
        public const int cEncodedSize = 4;
        #endregion

        #region Class Fields
        int reserved;
        /// <summary>
        /// The defaults of 5, 5 and 4 stay in place when a decoded digit does not parse. A map read
        /// from four blanks therefore behaves like 5, 5, 0, 4.
        /// </summary>
        int sizeOfFieldLength = 5;
        int sizeOfFieldPosition = 5;
        int sizeOfFieldTag = 4;
        #endregion

        #region Constructors
        public LeaderEntryMap() { }
        #endregion

        #region Class Properties
        public int SizeOfFieldLength
        {
            get
            {
                return sizeOfFieldLength;
            }
            set
            {
                sizeOfFieldLength = value;
            }
        }

        public int SizeOfFieldPosition
        {
            get
            {
                return sizeOfFieldPosition;
            }
            set
            {
                sizeOfFieldPosition = value;
            }
        }

        public int Reserved
        {
            get
            {
                return reserved;
            }
            set
            {
                reserved = value;
            }
        }

        public int SizeOfFieldTag
        {
            get
            {
                return sizeOfFieldTag;
            }
            set
            {
                sizeOfFieldTag = value;
            }
        }
        #endregion

        #region Class Methods
        public void Decode(BinaryReader streamReader)
        {
            int fieldDataValue;
            // Each width is a single ASCII byte. A parse failure keeps the earlier value instead
            // of failing the decode.
            byte[] readBuffer = new byte[1];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            if (int.TryParse(Encoding.ASCII.GetString(readBuffer), out fieldDataValue))
            {
                SizeOfFieldLength = fieldDataValue;
            }
            readBuffer = new byte[1];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            if (int.TryParse(Encoding.ASCII.GetString(readBuffer), out fieldDataValue))
            {
                SizeOfFieldPosition = fieldDataValue;
            }
            readBuffer = new byte[1];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            if (int.TryParse(Encoding.ASCII.GetString(readBuffer), out fieldDataValue))
            {
                Reserved = fieldDataValue;
            }
            readBuffer = new byte[1];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            if (int.TryParse(Encoding.ASCII.GetString(readBuffer), out fieldDataValue))
            {
                SizeOfFieldTag = fieldDataValue;
            }
        }

        public void Encode(BinaryWriter streamWriter)
        {
            byte[] buff = new byte[4];
            // Adding 48 turns each width into its ASCII digit, so 5 becomes '5'. Each value must
            // be between 0 and 9 for the byte to be a digit that Decode can read back.
            buff[0] = (byte)(48 + sizeOfFieldLength);
            buff[1] = (byte)(48 + sizeOfFieldPosition);
            buff[2] = (byte)(48 + reserved);
            buff[3] = (byte)(48 + sizeOfFieldTag);
            streamWriter.Write(buff);
        }
        #endregion
    }
}
