/*
 * Reads and writes a fixed 44-byte exchange-set header record. Load cuts the bytes at fixed
 * offsets into server id, week of issue, publication date, reference text, format version and
 * exchange set number and count. Write rebuilds the same layout from the current properties. The
 * constructors either fill defaults from a product name or load from a directory, file path or
 * stream. Load and Write pass exceptions to ExceptionHandler instead of throwing them, and Load
 * records failures by clearing IsValid.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Drasavo.Data.General;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC;
using System.Linq;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Obtain details of the particular Serial.Enc file
    /// </summary>
    public class SerialENC
    {
        /// <summary>
        /// Starts true and is cleared only by Load: when the three terminator bytes differ, when
        /// the version can't be parsed, or when slicing throws. A missing file leaves it true.
        /// </summary>
        public bool IsValid { get; private set; } = true;

        #region Constructors

        /// <summary>
        /// Maps the product name to the two-character server id, and any name not listed falls
        /// through to "GB". The defaults describe a single update set (number 1 of 1) published
        /// now, with an empty week that Write recomputes from PublicationDate.
        /// </summary>
        public SerialENC(IENCProduct pt)
        {
            if (pt.Name == "PRIMAR")
            {
                DataServerID = "PM";
            }
            else if (pt.Name == "NOAA")
            {
                DataServerID = "US";
            }
            else if (pt.Name == "UNDEFINED")
            {
                DataServerID = "--";
            }
            else if (pt.Name == "OTHER")
            {
                DataServerID = "--";
            }
            else
            {
                DataServerID = "GB";
            }

            PublicationDate = DateTime.UtcNow;
            this.ExchangeSetNumber = 1;
            this.ExchangeSetCount = 1;
            this.WeekOfIssue = "";
            this.ExchangeSetType = ExchangeSetType.Update;
        }

        /// <summary>
        /// Construct the object with a filepath (can be just the directory of the serial.enc file)
        /// </summary>
        /// <param name="filePath"></param>
        public SerialENC(string filePath)
        {
            this.LoadFromFile(filePath);
        }

        public SerialENC(Stream inputStream)
        {
            // Disposing the BinaryReader also closes the caller's stream, so the stream can't be
            // read again after construction.
            using (BinaryReader reader = new BinaryReader(inputStream))
            {
                this.Load(reader);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Leaves every property at its default until LoadFromFile is called.
        /// </summary>
        public SerialENC()
        {

        }
        public void LoadFromFile(string path)
        {
            try
            {
                // A directory gets the standard file name appended. If neither a file nor a
                // directory exists, nothing is loaded and IsValid stays true.
                if (Directory.Exists(path))
                {
                    path = Path.Combine(path, "SERIAL.ENC");
                }

                if (File.Exists(path))
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        using (BinaryReader reader = new BinaryReader(fs))
                        {
                            Load(reader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from opening the file are handed to ExceptionHandler and swallowed,
                // so the caller sees only unchanged properties.
                ExceptionHandler h = new ExceptionHandler(ex);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The 2 character data server id (e.g. GB=AVCS, US=NOAA, PM=PUMA)
        /// </summary>
        public string DataServerID { get; private set; }

        /// <summary>
        /// The Week of issue wkWK-YY
        /// </summary>
        public string WeekOfIssue { get; private set; }

        public int Year { get; private set; }

        public int Week { get; private set; }

        /// <summary>
        /// The date the Exchange set was published on
        /// </summary>
        public DateTime PublicationDate { get; set; }

        /// <summary>
        /// The type of ExchangeSet (e.g. Base or Update)        
        /// </summary>
        public ExchangeSetType ExchangeSetType { get; private set; }

        /// <summary>
        /// The data format version
        /// </summary>
        public Version FormatVersion { get; private set; }

        /// <summary>
        /// The S57 ExchangeSet value (e.g. B02X45)
        /// </summary>
        public string ExchangeSet
        {
            get
            {
                // Base, number 2, count 45 gives "B02X45", and an update numbered 1 of 1 gives
                // "U01X01". The d2 format pads to two digits but doesn't truncate, so 100 makes
                // the string longer than six characters.
                return string.Format("{0}{1:d2}X{2:d2}", (ExchangeSetType == ExchangeSetType.Base ? "B" : "U"), this.ExchangeSetNumber, this.ExchangeSetCount);
            }
        }

        /// <summary>
        /// The Exchange Set Reference or Update name. 
        /// BaseCD value: BASE 001 wk05 
        /// Update: UPDATE 151 wk05
        /// </summary>
        public string ExchangeSetRef { get; private set; }

        /// <summary>
        /// The current Exchange set number (Not used for UPDATE)
        /// </summary>
        public int ExchangeSetNumber { get; private set; }

        /// <summary>
        /// The number of Exchange sets (not used for UPDATE)
        /// </summary>
        public int ExchangeSetCount { get; private set; }

        /// <summary>
        /// Returns Reference data to match AVCS output (e.g. BASE 010 wk02)
        /// </summary>
        /// <returns></returns>
        public string GetRef()
        {
            string outStr = String.Empty;
            if (ExchangeSetRef != null)
            {
                // A reference of "BASE" padded to ten characters, number 1 and week "WK05-08" give
                // "BASE 01 WK05-08". Trim('\0') strips NUL padding, which the earlier whitespace
                // Trim in Load leaves in place.
                outStr = string.Format("{0} {1:00} {2}", ExchangeSetRef.Trim(), this.ExchangeSetNumber, this.WeekOfIssue.Trim('\0'));
            }

            return outStr;
        }

        /// <summary>
        /// Load the values from the SERIAL.ENC file
        /// </summary>
        /// <param name="reader"></param>
        void Load(BinaryReader reader)
        {
            try
            {
                // Layout: 0-1 server id, 2-11 week, 12-19 date as yyyyMMdd, 20-29 reference, 30-34
                // version, 35-40 exchange set, 41-43 the terminator 0x0B 0x0D 0x0A.
                byte[] data = reader.ReadBytes(44);
                // A short read doesn't clear IsValid here. The fixed-offset GetString calls below
                // throw on short data, and the outer catch then clears it.
                if (data.Length == 44)
                {
                    if (data[41] != 0x0b || data[42] != 0x0d || data[43] != 0x0a)
                    {
                        IsValid = false;
                    }
                }
                DataServerID = Encoding.ASCII.GetString(data, 0, 2);
                WeekOfIssue = Encoding.ASCII.GetString(data, 2, 10).Trim();
                int y;
                // For "WK05-08", characters 5-6 give the year 2008 and characters 2-3 give week 5.
                // A trimmed week shorter than seven characters makes Substring throw into the
                // outer catch.
                if (Int32.TryParse(WeekOfIssue.Substring(5, 2), out y))
                {
                    Year = 2000 + y;
                }
                int w;
                if (Int32.TryParse(WeekOfIssue.Substring(2, 2), out w))
                {
                    Week = w;
                }
                DateTime pbDate;
                // A date that fails to parse leaves pbDate as DateTime.MinValue, and that value is
                // still assigned.
                DateTime.TryParseExact(Encoding.ASCII.GetString(data, 12, 8), "yyyyMMdd", null, DateTimeStyles.AssumeLocal, out pbDate);
                PublicationDate = pbDate;
                ExchangeSetRef = Encoding.ASCII.GetString(data, 20, 10);
                // Any reference not starting with "UPDATE" counts as Base.
                this.ExchangeSetType = ExchangeSetRef.StartsWith("UPDATE") ? ExchangeSetType.Update : ExchangeSetType.Base;

                try
                {
                    // Bytes 30-34, such as "02.00", parse to Version 2.0.
                    this.FormatVersion = System.Version.Parse(Encoding.ASCII.GetString(data, 30, 5));
                }
                catch
                {
                    IsValid = false;
                    new ExceptionHandler(new Exception("Invalid format version in serial.enc"));
                }

                int exSetNumber;
                // Offset 36 skips the B/U letter at 35, and the 'X' sits at 38. A failed parse
                // keeps the previous number.
                if (Int32.TryParse(System.Text.Encoding.ASCII.GetString(data, 36, 2), out exSetNumber))
                {
                    this.ExchangeSetNumber = exSetNumber;
                }
                if (data.Length >= 40)
                {
                    // The count is read from bytes 39-40, just after the 'X'.
                    if (Int32.TryParse(Encoding.ASCII.GetString(data, 39, 2), out exSetNumber))
                    {
                        this.ExchangeSetCount = exSetNumber;
                    }
                }
            }
            catch (Exception ex)
            {
                var e = new ExceptionHandler(ex, "Invalid serial.enc");
                IsValid = false;
            }
        }

        public void WriteSerialENC(string fileName)
        {
            // FileMode.Create overwrites an existing file. Errors from opening the file are not
            // caught here, unlike those inside Write.
            using (Stream file = File.Open(fileName, FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(file))
                {
                    Write(writer);
                }
            }
        }

        void Write(BinaryWriter writer)
        {
            try
            {
                // DataServerID must hold at least two characters, and only the first two are
                // copied.
                byte[] data = new byte[44];
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(DataServerID.ToCharArray()), 0, data, 0, 2);

                try
                {
                    // Recomputes the week from PublicationDate and overwrites any loaded value, so
                    // a date in week 5 of 2008 gives "WK05-08". If GetWeek throws, the previous
                    // WeekOfIssue is used.
                    WeekOfIssue = string.Format("WK{0}-{1}", TimeFunctions.GetWeek(this.PublicationDate, null).ToString("00"), this.PublicationDate.Year.ToString().Substring(2, 2));
                }
                catch (Exception ex)
                {
                    ExceptionHandler h = new ExceptionHandler(ex);
                }
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(WeekOfIssue), 0, data, 2, WeekOfIssue.Length);
                // Pads the week field with spaces up to byte 11.
                for (int i = WeekOfIssue.Length + 2; i < 12; i++)
                {
                    data[i] = 32;
                }
                var pbDate = this.PublicationDate.ToString("yyyyMMdd");
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(pbDate.ToCharArray()), 0, data, 12, 8);

                // Always writes "UPDATE" padded to ten characters and version "02.00", whatever
                // ExchangeSetType and FormatVersion hold.
                string refString = string.Format("{0,-10}", "UPDATE");

                Buffer.BlockCopy(Encoding.ASCII.GetBytes(refString), 0, data, 20, refString.Length);

                string specVersion = "02.00";
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(specVersion), 0, data, 30, specVersion.Length);

                // ExchangeSet's six characters fill bytes 35-40, for example "U01X01".
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(ExchangeSet), 0, data, 35, ExchangeSet.Length);

                // Writes the terminator that Load checks before marking the data valid.
                data[41] = 0x0b;
                data[42] = 0x0d;
                data[43] = 0x0a;
                writer.Write(data);
            }
            catch (Exception ex)
            {
                ExceptionHandler h = new ExceptionHandler(ex);
            }
        }

        #endregion
    }
}
