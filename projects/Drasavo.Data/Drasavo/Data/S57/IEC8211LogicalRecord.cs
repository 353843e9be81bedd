/*
 * Reads and writes one whole ISO 8211 record: a 24-byte leader, a directory of entries ended by a
 * field terminator, and the field bytes in directory order. Decode sizes each directory entry with
 * the leader's entry map, then sizes each FieldArea with its entry's length. Encode discards the
 * existing directory and rebuilds it from the field areas. Because the leader needs the record and
 * field-area sizes, Encode assembles the whole record in memory before writing it out.
 */
using System.Collections.Generic;
using System.IO;

namespace Drasavo.Data.S57 {
    public class IEC8211LogicalRecord
    {
        #region Class Fields
        Leader leader;
        List<DirectoryEntry> directory;
        List<FieldArea> fieldAreas;

        #endregion

        #region Constructors
        /// <summary>
        /// When no leader is given, the record uses a DRLeader.
        /// </summary>
        public IEC8211LogicalRecord() :this( new DRLeader())
        {
        }

        public IEC8211LogicalRecord(Leader leader)
        {
            this.leader = leader;
            directory = new List<DirectoryEntry>();
            fieldAreas = new List<FieldArea>();
        } 
        #endregion

        #region Class Methods
        
        #region Encoding Methods

        public void Decode(BinaryReader streamReader)
        {
            leader.Decode(streamReader);
            DirectoryEntry directoryEntry;
            // Entries are read until the next character is the 0x1E field terminator or the stream
            // runs out.
            int peek = streamReader.PeekChar();
            while (peek !=  FieldArea.FieldTerminator)
            {
                directoryEntry = new DirectoryEntry(leader.EntryMap);
                directoryEntry.Decode(streamReader);
                directory.Add(directoryEntry);
                peek = streamReader.PeekChar();
                if (streamReader.BaseStream.Position == streamReader.BaseStream.Length)
                {
                    break;
                }
            }
            // Consumes the terminator so the first field starts at the next byte.
            if (streamReader.BaseStream.Position < streamReader.BaseStream.Length)
            {
                streamReader.ReadByte();
            }
            // Fields are read back to back in directory order. FieldPosition is not used to seek.
            foreach (DirectoryEntry entry in directory)
            {
                FieldArea area = new FieldArea(entry);
                area.Decode(streamReader);
                fieldAreas.Add(area);
            }
        }

        public void Encode(BinaryWriter streamWriter)
        {
            using (MemoryStream memoryStream = new MemoryStream(2097152))
            {
                using (BinaryWriter tempWriter = new BinaryWriter(memoryStream))
                {
                    // Leaves room for the 24-byte leader, which is written last once its lengths
                    // are known.
                    memoryStream.Seek(Leader.cEncodedSize, SeekOrigin.Begin);
                    EncodeFieldsAndDirectory();

                    foreach (DirectoryEntry entry in directory)
                    {
                        entry.Encode(leader.EntryMap, tempWriter);
                    }
                    
                    tempWriter.Write(FieldArea.FieldTerminator);

                    // The field area starts after the directory and its terminator. With the
                    // default map each entry is 14 bytes, so two fields give 24 + 28 + 1 = 53.
                    leader.BaseAddressOfFieldArea = (int)memoryStream.Position;
                    
                    foreach (FieldArea area in fieldAreas)
                    {
                        area.Encode(tempWriter);
                    }

                    // The stream position now equals the total record length.
                    leader.RecordLength = (int)memoryStream.Position;
                    // Leader.Encode then overwrites the 24 reserved bytes at the start.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    leader.Encode(tempWriter);
                    
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(streamWriter.BaseStream);
                }
            }
        }

        #endregion

        #region Class Properties

        public Leader Leader
        {
            get
            {
                return leader;
            }
        }

        public List<DirectoryEntry> Directory
        {
            get
            {
                return directory;
            }
        }

        public List<FieldArea> FieldAreas
        {
            get
            {
                return fieldAreas;
            }
        }

        /// <summary>
        /// Returns the first field whose tag matches exactly (ordinal comparison), or null when
        /// none does.
        /// </summary>
        public FieldArea this[string entry]
        {
            get
            {
                FieldArea retVal = null;
                foreach (var area in FieldAreas)
                {
                    if (string.Equals(area.DirectoryEntry.Tag, entry))
                    {
                        retVal = area;
                        break;
                    }
                }
                return retVal;
            }
        }
        #endregion
        
        #region Private Methods
        void EncodeFieldsAndDirectory()
        {
            // Positions are relative to the start of the field area: lengths 10 and 25 give
            // positions 0 and 10. The entries are the same objects the field areas hold, so their
            // FieldPosition values change as well.
            directory.Clear();
            int position = 0;
            foreach (FieldArea field in fieldAreas)
            {
                DirectoryEntry entry = field.DirectoryEntry;
                entry.FieldPosition = position;
                directory.Add(entry);
                position += entry.FieldLength;
            }
        }
        #endregion
        #endregion
    }
}
