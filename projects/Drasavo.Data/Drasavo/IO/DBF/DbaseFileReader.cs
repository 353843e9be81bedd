/*
 * Fills the DBase property from a dBase stream in one pass. The fixed header gives the record
 * count, header length and record length. The descriptor loop turns each 32-byte entry into a
 * DBaseField, and the row loop cuts each row into strings using those field lengths in order. Both
 * constructors run the whole read, so the DBase is complete once construction returns. Rows
 * flagged deleted and a truncated tail are dropped without any error.
 */
using System;
using System.IO;
using System.Text;

namespace Drasavo.IO.DBF
{
    /// <summary>
    /// Reads a dBase III/IV (.dbf) file into a DBase: the 32-byte header, the 32-byte field
    /// descriptors up to the 0x0D terminator, then the fixed-length rows. Field names keep their
    /// NUL padding and values their space padding, as stored.
    /// </summary>
    public class DbaseFileReader
    {
        private const byte HeaderTerminator = 0x0D;
        private const byte DeletedFlag = (byte)'*';

        public DBase DBase { get; private set; } = new DBase();

        public DbaseFileReader(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                Read(fs);
            }
        }

        public DbaseFileReader(Stream stream)
        {
            Read(stream);
        }

        private void Read(Stream stream)
        {
            // leaveOpen is true, so a stream passed in by the caller stays open; only the file
            // constructor's using block closes the stream it opened.
            BinaryReader reader = new BinaryReader(stream, Encoding.ASCII, true);
            Encoding text = Encoding.Latin1;

            // --- Header
            DBase.FileType = (DBF_FileType)reader.ReadByte();
            reader.ReadBytes(3); // date of last update
            // BinaryReader reads little-endian, as the header stores its numbers: the record count
            // at bytes 4-7, the header length at 8-9 and the record length at 10-11.
            int recordCount = reader.ReadInt32();
            int headerLength = reader.ReadInt16();
            int recordLength = reader.ReadInt16();
            reader.ReadBytes(20);
            // read counts the header bytes consumed so far. With three fields the header is 32 +
            // 3*32 + 1 = 129 bytes, so the loop stops at read 128 and the skip below consumes the
            // final terminator byte.
            int read = 32;

            // --- Field descriptors
            while (read + 32 <= headerLength)
            {
                byte[] descriptor = reader.ReadBytes(32);
                read += 32;
                if (descriptor.Length < 32 || descriptor[0] == HeaderTerminator)
                {
                    break;
                }
                DBaseField field = new DBaseField();
                field.FieldName = text.GetString(descriptor, 0, 11);
                field.FieldType = (char)descriptor[11];
                field.FieldDataAddress = BitConverter.ToInt32(descriptor, 12);
                field.FieldLength = descriptor[16];
                field.FieldDecimalPlaces = descriptor[17];
                field.FieldWorkAreaID = descriptor[20];
                DBase.FieldDescriptor.Add(field);
            }
            if (headerLength > read)
            {
                reader.ReadBytes(headerLength - read);
            }

            // --- Rows: a deletion flag byte, then each field's characters
            for (int r = 0; r < recordCount; r++)
            {
                byte[] row = reader.ReadBytes(recordLength);
                // A short read means the file ends inside this row, so the partial row and any
                // rows after it are dropped.
                if (row.Length < recordLength)
                {
                    break;
                }
                // Deleted rows are skipped, so Records can hold fewer entries than the header's
                // record count.
                if (row[0] == DeletedFlag)
                {
                    continue;
                }
                DBaseRecord record = new DBaseRecord();
                int offset = 1;
                foreach (DBaseField field in DBase.FieldDescriptor)
                {
                    // Math.Min cuts a field short where it would run past the end of the row
                    // bytes.
                    record.FieldValues.Add(text.GetString(row, offset, Math.Min(field.FieldLength, row.Length - offset)));
                    offset += field.FieldLength;
                }
                DBase.Records.Add(record);
            }
        }
    }
}
