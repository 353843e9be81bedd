/*
 * Reads and writes one directory entry of an ISO 8211 record: a tag, then a field length, then a
 * field position, each as fixed-width ASCII whose widths come from a LeaderEntryMap. Decode uses
 * the map held by the entry. Encode uses the map passed to it. IEC8211LogicalRecord builds entries
 * with its leader's map and also passes that map when encoding, so both directions use the same
 * widths there.
 */
using System.IO;
using System.Text;

namespace Drasavo.Data.S57
{
    public class DirectoryEntry
    {
        #region Class Fields
        /// <summary>
        /// Supplies the widths Decode reads. With the parameterless constructor these are the
        /// defaults: 4 tag bytes, 5 length digits and 5 position digits, so each entry spans 14
        /// bytes.
        /// </summary>
        LeaderEntryMap map;
        string tag;
        int fieldLength;
        int fieldPosition;
        #endregion

        #region Constructors
        public DirectoryEntry()
        {
            map = new LeaderEntryMap();
        }

        /// <summary>
        /// The map is stored by reference, so later changes to it change how this entry decodes.
        /// </summary>
        public DirectoryEntry(LeaderEntryMap map)
        {
            this.map = map;
        }
        #endregion

        #region Class Properties
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        public int FieldLength
        {
            get
            {
                return fieldLength;
            }
            set
            {
                fieldLength = value;
            }
        }

        public int FieldPosition
        {
            get
            {
                return fieldPosition;
            }
            set
            {
                fieldPosition = value;
            }
        }
        #endregion

        #region Class Methods
        public void Decode(BinaryReader streamReader)
        {
            // The three parts are read in turn, each using the width the map gives for it.
            byte[] readBuffer = new byte[map.SizeOfFieldTag];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            int fieldDataValue;
            string value = Encoding.ASCII.GetString(readBuffer);
            Tag = value;

            readBuffer = new byte[map.SizeOfFieldLength];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            value = Encoding.ASCII.GetString(readBuffer);
            // A length or position whose text does not parse, such as blanks, leaves the property
            // at its earlier value, which is 0 for a new entry.
            if (int.TryParse(value, out fieldDataValue))
            {
                FieldLength = fieldDataValue;
            }

            readBuffer = new byte[map.SizeOfFieldPosition];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            value = Encoding.ASCII.GetString(readBuffer);
            if (int.TryParse(value, out fieldDataValue))
            {
                FieldPosition = fieldDataValue;
            }
        }

        public void Encode(LeaderEntryMap map, BinaryWriter streamWriter)
        {
            // if tag size doesn't match leadermap then error!
            byte[] buff = Encoding.ASCII.GetBytes(this.Tag);
            // The tag must encode to exactly SizeOfFieldTag bytes, since every later part of the
            // directory is located by fixed widths.
            if (buff.Length != map.SizeOfFieldTag)
            {
                throw new InvalidDataException("Size of tag doesn't match leader map size");
            }
            streamWriter.Write(buff, 0, map.SizeOfFieldTag);

            // Builds a zero-padded format such as {0:d5}, so a FieldLength of 37 is written as
            // 00037. A value with more digits than the width is written in full and makes the
            // entry longer.
            string formatSpec = "{0:d" + map.SizeOfFieldLength.ToString() + "}";
            byte[] fieldLen = Encoding.ASCII.GetBytes(string.Format(formatSpec, FieldLength));
            streamWriter.Write(fieldLen);
            formatSpec = "{0:d" + map.SizeOfFieldPosition.ToString() + "}";
            byte[] fieldLoc = Encoding.ASCII.GetBytes(string.Format(formatSpec, FieldPosition));
            streamWriter.Write(fieldLoc);
        }

        public override string ToString()
        {
            return "Directory entry: " + tag;
        }
        #endregion
    }
}
