using System;
using System.Globalization;
using System.IO;

using Drasavo.Data.Encryption;
using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// One CATD entry of an exchange set catalogue (CATALOG.031): a file path relative to
    /// ENC_ROOT with '\' separators, its implementation, bounds, CRC and comment.
    /// </summary>
    public class CatalogRecord
    {
        #region Class Constants
        public const char cPathSeparator = '\\';
        #endregion

        #region Constructors
        public CatalogRecord()
        {
            RecordName = "CD";
            FilePath = string.Empty;
            LongFileName = string.Empty;
            Volume = string.Empty;
            Implementation = "BIN";
            CRC = string.Empty;
            Comment = string.Empty;
        }

        /// <summary>
        /// Decode a CATD field (A(2),I(10),3A,A(3),4R,2A).
        /// </summary>
        public CatalogRecord(FieldArea fieldArea)
        {
            int offset = 0;
            RecordName = fieldArea.GetISO8859String(ref offset, 2);
            RecordID = fieldArea.GetIntN(ref offset, 10);
            FilePath = fieldArea.GetVariableISO8859String(ref offset);
            LongFileName = fieldArea.GetVariableISO8859String(ref offset);
            Volume = fieldArea.GetVariableISO8859String(ref offset);
            Implementation = fieldArea.GetISO8859String(ref offset, 3);
            Slat = ReadReal(fieldArea, ref offset);
            Wlon = ReadReal(fieldArea, ref offset);
            Nlat = ReadReal(fieldArea, ref offset);
            Elon = ReadReal(fieldArea, ref offset);
            CRC = fieldArea.GetVariableISO8859String(ref offset);
            Comment = fieldArea.GetVariableISO8859String(ref offset);
        }
        #endregion

        #region Class Properties
        public string RecordName { get; set; }
        public int RecordID { get; set; }
        /// <summary>
        /// FILE: path relative to ENC_ROOT, e.g. "GB100001\1\0\GB100001.000".
        /// </summary>
        public string FilePath { get; set; }
        public string LongFileName { get; set; }
        public string Volume { get; set; }
        /// <summary>
        /// IMPL: "BIN" for ISO 8211 files, "ASC" or "TXT" for text.
        /// </summary>
        public string Implementation { get; set; }
        public double? Slat { get; set; }
        public double? Wlon { get; set; }
        public double? Nlat { get; set; }
        public double? Elon { get; set; }
        public string CRC { get; set; }
        public string Comment { get; set; }

        public string FileName => Path.GetFileName(FilePath.Replace(cPathSeparator, '/'));

        /// <summary>
        /// The cell name of a cell or update file (extension .000 to .999), otherwise empty.
        /// </summary>
        public string CellName => IsCellFile ? Path.GetFileNameWithoutExtension(FileName) : string.Empty;

        /// <summary>
        /// The update number given by the extension, 0 for a base cell, -1 when not a cell file.
        /// </summary>
        public int UpdateNumber
        {
            get
            {
                int number;
                string extension = Path.GetExtension(FileName).TrimStart('.');
                if (extension.Length == 3 && int.TryParse(extension, NumberStyles.None, CultureInfo.InvariantCulture, out number)
                    && string.Equals(Implementation, "BIN", StringComparison.OrdinalIgnoreCase))
                {
                    return number;
                }
                return -1;
            }
        }

        public bool IsCellFile => UpdateNumber >= 0;
        public bool IsBaseCell => UpdateNumber == 0;
        #endregion

        #region Class Methods
        /// <summary>
        /// A record for a file given by its absolute path, made relative to the root (ENC_ROOT).
        /// Text files get the "TXT" implementation. With computeCrc the CRC of an existing file
        /// is filled in.
        /// </summary>
        public static CatalogRecord CreateFromAbsolute(string absolutePath, string rootPath, bool computeCrc = true)
        {
            var record = new CatalogRecord();
            string relative = Path.GetRelativePath(rootPath, absolutePath);
            record.FilePath = relative.Replace(Path.DirectorySeparatorChar, cPathSeparator).Replace('/', cPathSeparator);
            string extension = Path.GetExtension(absolutePath).ToUpperInvariant();
            if (extension == ".TXT")
            {
                record.Implementation = "TXT";
            }
            else if (extension == ".031" || record.UpdateNumber >= 0)
            {
                record.Implementation = "BIN";
            }
            else
            {
                record.Implementation = "ASC";
            }
            if (computeCrc && File.Exists(absolutePath) && record.IsCellFile)
            {
                var crc = new Crc32();
                crc.ComputeHash(File.ReadAllBytes(absolutePath));
                record.CRC = crc.CrcValue.ToString("X8");
            }
            return record;
        }

        /// <summary>
        /// The catalogue's logical record; catalogues number records in I(5) text.
        /// </summary>
        public IEC8211LogicalRecord GetRecord(int index)
        {
            RecordID = index;
            var record = new IEC8211LogicalRecord();
            record.FieldAreas.Add(new ISO8211IdentifierField((ushort)index, false).EncodeField());
            record.FieldAreas.Add(EncodeField());
            return record;
        }

        public FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                fieldEncoder.AddISO8859String("CD");
                fieldEncoder.AddIn(RecordID, 10);
                fieldEncoder.AddVariableISO8859String(FilePath);
                fieldEncoder.AddVariableISO8859String(LongFileName);
                fieldEncoder.AddVariableISO8859String(Volume);
                fieldEncoder.AddISO8859String((Implementation ?? "BIN").PadRight(3).Substring(0, 3));
                fieldEncoder.AddVariableISO8859String(FormatReal(Slat));
                fieldEncoder.AddVariableISO8859String(FormatReal(Wlon));
                fieldEncoder.AddVariableISO8859String(FormatReal(Nlat));
                fieldEncoder.AddVariableISO8859String(FormatReal(Elon));
                fieldEncoder.AddVariableISO8859String(CRC);
                fieldEncoder.AddVariableISO8859String(Comment);
                return fieldEncoder.ToField(FieldTag.CATD.ToString());
            }
        }

        public override string ToString()
        {
            return FilePath;
        }

        static double? ReadReal(FieldArea fieldArea, ref int offset)
        {
            double value = 0;
            if (fieldArea.GetVariableStringAsReal(ref offset, ref value))
            {
                return value;
            }
            return null;
        }

        static string FormatReal(double? value)
        {
            return value.HasValue ? value.Value.ToString("0.0#########", CultureInfo.InvariantCulture) : string.Empty;
        }
        #endregion
    }
}
