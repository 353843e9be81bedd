/*
 * Reads and writes the 24-byte leader that opens every ISO 8211 record, and holds the
 * LeaderEntryMap that sizes the record's directory entries. The constructor sets both the live
 * values and a read-only copy of the expected values. Decode fills the live values from the stream
 * and returns false at the first one that cannot be parsed or differs from its expected copy.
 * DDRLeader and DRLeader supply the two sets of expected values. Encode writes the live values in
 * the same order, and IEC8211LogicalRecord sets RecordLength and BaseAddressOfFieldArea before
 * calling it.
 */
using System.IO; 
using System.Text; 

namespace Drasavo.Data.S57
{
    public class Leader {
        #region Class Constants
        /// <summary>
        /// The 24 bytes are: a five-digit record length, five indicator characters, a two-character
        /// field control length, a five-digit base address, a three-character extended character
        /// set and the four-digit entry map (5+5+2+5+3+4 = 24).
        /// </summary>
        public const int cEncodedSize = 24;

        /// <summary>
        /// These expected values are fixed by the constructor. Decode compares against them and
        /// never changes them.
        /// </summary>
        public readonly char chkInterchange;
        public readonly char chkLeaderIdentifier;
        public readonly char chkInlineCodeExtension;
        public readonly char chkVersion;
        public readonly char chkApplicationIndicator;
        public readonly string chkFieldControlLength;
        public readonly string chkExtendedCharset;
        #endregion

        #region Class Fields
        int recordLength;
        char interChangeLevel;
        char leaderIdentifier;
        char inlineCodeExtensionIndicator;
        char versionNumber;
        char applicationIndicator;
        int fieldControlLength;
        /// <summary>
        /// Only the constructor sets this text, and Encode writes it, so changing
        /// FieldControlLength does not change the encoded bytes.
        /// </summary>
        string strFieldControlLength;
        int baseAddressOfFieldArea;
        string extendedCharacterSetIndicator;
        #endregion

        #region Constructors
        protected Leader(char chkInterchange, char chkLeaderIdentifier,
                char chkInlineCodeExtension, char chkVersion,
                char chkApplicationIndicator, string chkFieldControlLength,
                string chkExtendedCharset) {
            this.interChangeLevel = chkInterchange;
            this.leaderIdentifier = chkLeaderIdentifier;
            this.inlineCodeExtensionIndicator = chkInlineCodeExtension;
            this.versionNumber = chkVersion;
            this.applicationIndicator = chkApplicationIndicator;
            this.strFieldControlLength = chkFieldControlLength;
            // A blank value, such as the two spaces of DRLeader, does not parse and leaves
            // fieldControlLength at 0.
            int.TryParse(chkFieldControlLength, out this.fieldControlLength);

            this.extendedCharacterSetIndicator = chkExtendedCharset;

            this.chkInterchange = chkInterchange;
            this.chkLeaderIdentifier = chkLeaderIdentifier;
            this.chkInlineCodeExtension = chkInlineCodeExtension;
            this.chkVersion = chkVersion;
            this.chkApplicationIndicator = chkApplicationIndicator;
            this.chkFieldControlLength = chkFieldControlLength;
            this.chkExtendedCharset = chkExtendedCharset;
        }
        #endregion
        #region Class Properties
        public int RecordLength
        {
            get
            {
                return recordLength;
            }
            set
            {
                recordLength = value;
            }
        }

        public char InterChangeLevel
        {
            get
            {
                return interChangeLevel;
            }
            set
            {
                interChangeLevel = value;
            }
        }

        public char LeaderIdentifier
        {
            get
            {
                return leaderIdentifier;
            }
            set
            {
                leaderIdentifier = value;
            }
        }

        public char InlineCodeExtensionIndicator
        {
            get
            {
                return inlineCodeExtensionIndicator;
            }
            set
            {
                inlineCodeExtensionIndicator = value;
            }
        }

        public char VersionNumber
        {
            get
            {
                return versionNumber;
            }
            set
            {
                versionNumber = value;
            }
        }

        public char ApplicationIndicator
        {
            get
            {
                return applicationIndicator;
            }
            set
            {
                applicationIndicator = value;
            }
        }

        public int FieldControlLength
        {
            get
            {
                return fieldControlLength;
            }
            set
            {
                fieldControlLength = value;
            }
        }

        public int BaseAddressOfFieldArea {
            get {
                return baseAddressOfFieldArea;
            }
            set {
                baseAddressOfFieldArea = value; 
            }
        }

        public LeaderEntryMap EntryMap {
            get {
                return entryMap; 
            }
            set {
                entryMap = value; 
            }
        }
        #endregion

        #region Class Methods
        public bool Decode(BinaryReader streamReader)
        {
            // Non-numeric record-length text makes Decode fail before any indicator is read.
            byte[] readBuffer = new byte[5];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            int fieldDataValue;
            string value = Encoding.ASCII.GetString(readBuffer);
            if (int.TryParse(value, out fieldDataValue))
            {
                RecordLength = fieldDataValue;
            } else {
                return false;
            }

            // Each indicator is one character read with the reader's encoding, and it is stored
            // before it is checked. On failure the properties hold what was read so far.
            InterChangeLevel = (char)streamReader.Read();
            if (InterChangeLevel != chkInterchange) {
                return false;
            }
            LeaderIdentifier = (char)streamReader.Read();
            if (LeaderIdentifier != chkLeaderIdentifier) {
                return false;
            }
            InlineCodeExtensionIndicator = (char)streamReader.Read();
            if (InlineCodeExtensionIndicator != chkInlineCodeExtension) {
                return false;
            }
            VersionNumber = (char)streamReader.Read();
            if (VersionNumber != chkVersion) {
                return false;
            }
            ApplicationIndicator = (char)streamReader.Read();
            if (ApplicationIndicator != chkApplicationIndicator) {
                return false;
            }

            readBuffer = new byte[2];
            streamReader.Read(readBuffer, 0, 2);

            value = Encoding.ASCII.GetString(readBuffer);
            // The raw two characters must match the expected text exactly: 09 for DDRLeader and
            // two spaces for DRLeader. Parsing afterwards updates the number only when the text is
            // numeric.
            if (value != chkFieldControlLength) {
                return false;
            }
            if (int.TryParse(value, out fieldDataValue))
            {
                fieldControlLength = fieldDataValue;
            }

            readBuffer = new byte[5];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            if (int.TryParse(Encoding.ASCII.GetString(readBuffer), out fieldDataValue))
            {
                BaseAddressOfFieldArea = fieldDataValue;
            } else {
                return false;
            }

            readBuffer = new byte[3];
            streamReader.Read(readBuffer, 0, readBuffer.Length);
            // Unlike the other indicators, this value is not checked against chkExtendedCharset.
            extendedCharacterSetIndicator = Encoding.ASCII.GetString(readBuffer);
            
            // A new map replaces the previous one. A width of 0 in the length, position or tag
            // size would leave directory entries unreadable, so Decode fails in that case.
            EntryMap = new LeaderEntryMap();
            EntryMap.Decode(streamReader);
            if (entryMap.SizeOfFieldLength == 0 ||
               entryMap.SizeOfFieldPosition == 0 ||
               entryMap.SizeOfFieldTag == 0)
            {
                return false;
            }
            return true;
        }

        public void Encode(BinaryWriter streamWriter)
        {
            // The d5 format zero-pads, so 53 becomes 00053. Values must stay below 100000 to keep
            // the leader at 24 bytes.
            byte[] buff = Encoding.ASCII.GetBytes(string.Format("{0:d5}", recordLength));
            streamWriter.Write(buff);
            streamWriter.Write((byte)InterChangeLevel);
            streamWriter.Write((byte)LeaderIdentifier);
            streamWriter.Write((byte)InlineCodeExtensionIndicator);
            streamWriter.Write((byte)VersionNumber);
            streamWriter.Write((byte)ApplicationIndicator);
            streamWriter.Write(Encoding.ASCII.GetBytes(strFieldControlLength));
            buff = Encoding.ASCII.GetBytes(string.Format("{0:d5}", baseAddressOfFieldArea));
            streamWriter.Write(buff);
            streamWriter.Write(Encoding.ASCII.GetBytes(extendedCharacterSetIndicator));
            entryMap.Encode(streamWriter);
        }
        #endregion
        #region Member Fields
        private LeaderEntryMap entryMap = new LeaderEntryMap ();
        #endregion
    }

    /// <summary>
    /// Its Decode accepts only interchange level 3, identifier L, extension E, version 1 and field
    /// control length 09.
    /// </summary>
    public class DDRLeader : Leader {
        public DDRLeader()
            : base('3', 'L', 'E', '1', ' ', "09", " ! ") {
        }
    }

    /// <summary>
    /// Its Decode accepts identifier D with blank indicators and a blank field control length.
    /// IEC8211LogicalRecord uses it by default.
    /// </summary>
    public class DRLeader : Leader {
        public DRLeader ()
            : base(' ', 'D', ' ', ' ', ' ', "  ", "   ") {
        }
    }
}
