using System;
using System.Globalization;
using System.Linq;
using System.Text;

using Drasavo.Data.Encryption;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// An S-63 cell permit entry: "CELLNAME(8) EXPIRY(8, yyyyMMdd) ECK1(16) ECK2(16) ECS(16)"
    /// optionally followed by ",service indicator,edition,data server,comment". The keys and the
    /// checksum are Blowfish encrypted with the HW_ID extended by its first byte (HW_ID6).
    /// </summary>
    public class ENCPermit
    {
        #region Class Constants
        public const int cPermitLength = 64;
        const int cKeyPadding = 3;
        const int cChecksumPadding = 4;
        #endregion

        #region Class Fields
        string permitEntry;
        #endregion

        #region Constructors
        public ENCPermit(string permitEntry)
        {
            PermitEntry = permitEntry;
        }
        #endregion

        #region Class Properties
        /// <summary>
        /// The entry as given (the permit line of PERMIT.TXT or just the 64 characters); setting it
        /// parses it again.
        /// </summary>
        public string PermitEntry
        {
            get => permitEntry;
            set
            {
                permitEntry = value ?? string.Empty;
                Parse();
            }
        }

        public string PermitString { get; private set; }
        public string Cell { get; private set; }
        public DateTime? ExpiryDate { get; private set; }
        public string ECK1 { get; private set; }
        public string ECK2 { get; private set; }
        public string ECS { get; private set; }
        public int ServiceIndicator { get; private set; }
        public int Edition { get; private set; }
        public string DataServer { get; private set; }
        public string Comment { get; private set; }

        /// <summary>
        /// NoError, or SSE12 when the entry is not a well-formed permit.
        /// </summary>
        public S63ErrorCode LoadStatus { get; private set; }
        /// <summary>
        /// Unknown until Validate: then NoError, SSE12, SSE13 (checksum) or SSE18 (HW_ID format).
        /// </summary>
        public S63ErrorCode Validity { get; private set; } = S63ErrorCode.Unknown;
        /// <summary>
        /// Unknown until ValidateExpiry: then NoError, SSE20 (expires within 30 days) or SSE15.
        /// </summary>
        public S63ErrorCode ExpiryStatus { get; private set; } = S63ErrorCode.Unknown;

        /// <summary>
        /// The decrypted cell keys, set on the permit that DecryptFromHWID returns.
        /// </summary>
        public S63Value CK1 { get; private set; }
        public S63Value CK2 { get; private set; }
        #endregion

        #region Class Methods
        void Parse()
        {
            LoadStatus = S63ErrorCode.SSE12;
            var parts = permitEntry.Trim().Split(',');
            string permit = parts[0].Trim();
            PermitString = permit;
            // A malformed entry keeps its cell name when it has one, so it can be reported.
            Cell = permit.Length >= 8 ? permit.Substring(0, 8) : null;
            if (permit.Length != cPermitLength || !IsHex(permit.Substring(16)))
            {
                return;
            }
            DateTime expiry;
            if (!DateTime.TryParseExact(permit.Substring(8, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out expiry))
            {
                return;
            }
            ExpiryDate = expiry;
            ECK1 = permit.Substring(16, 16);
            ECK2 = permit.Substring(32, 16);
            ECS = permit.Substring(48, 16);
            int number;
            if (parts.Length > 1 && int.TryParse(parts[1], out number)) ServiceIndicator = number;
            if (parts.Length > 2 && int.TryParse(parts[2], out number)) Edition = number;
            DataServer = parts.Length > 3 ? parts[3].Trim() : string.Empty;
            Comment = parts.Length > 4 ? string.Join(",", parts.Skip(4)) : string.Empty;
            LoadStatus = S63ErrorCode.NoError;
        }

        /// <summary>
        /// Checks the encrypted checksum against the HW_ID: the CRC-32 of the first 48 characters,
        /// padded with four 0x04 bytes and encrypted with HW_ID6, must equal ECS.
        /// </summary>
        public S63ErrorCode Validate(S63Value hwid)
        {
            if (LoadStatus != S63ErrorCode.NoError)
            {
                Validity = LoadStatus;
            }
            else if (hwid == null || hwid.Length != 5)
            {
                Validity = S63ErrorCode.SSE18;
            }
            else
            {
                string expected = Convert.ToHexString(EncryptedChecksum(PermitString.Substring(0, 48), hwid));
                Validity = string.Equals(expected, ECS, StringComparison.OrdinalIgnoreCase) ? S63ErrorCode.NoError : S63ErrorCode.SSE13;
            }
            return Validity;
        }

        /// <summary>
        /// SSE15 after the expiry date, SSE20 within 30 days of it, else NoError.
        /// </summary>
        public S63ErrorCode ValidateExpiry(DateTime referenceDate)
        {
            if (LoadStatus != S63ErrorCode.NoError || !ExpiryDate.HasValue)
            {
                ExpiryStatus = S63ErrorCode.SSE12;
            }
            else if (referenceDate.Date > ExpiryDate.Value.Date)
            {
                ExpiryStatus = S63ErrorCode.SSE15;
            }
            else if (referenceDate.Date.AddDays(30) >= ExpiryDate.Value.Date)
            {
                ExpiryStatus = S63ErrorCode.SSE20;
            }
            else
            {
                ExpiryStatus = S63ErrorCode.NoError;
            }
            return ExpiryStatus;
        }

        /// <summary>
        /// Validates the permit against the HW_ID and returns a copy holding the decrypted cell
        /// keys CK1 and CK2 (5 bytes each). An invalid permit throws.
        /// </summary>
        public static ENCPermit DecryptFromHWID(ENCPermit permit, S63Value hwid)
        {
            if (permit.Validate(hwid) != S63ErrorCode.NoError)
            {
                throw new InvalidOperationException(string.Format("Permit for {0} is not valid: {1}", permit.Cell, permit.Validity));
            }
            byte[] key = HWID6(hwid);
            var result = new ENCPermit(permit.PermitEntry);
            result.Validity = permit.Validity;
            result.ExpiryStatus = permit.ExpiryStatus;
            result.CK1 = new S63Value(BlowfishStream.Transform(key, Convert.FromHexString(permit.ECK1), false).Take(5).ToArray());
            result.CK2 = new S63Value(BlowfishStream.Transform(key, Convert.FromHexString(permit.ECK2), false).Take(5).ToArray());
            return result;
        }

        static byte[] EncryptedChecksum(string text, S63Value hwid)
        {
            var crc = new Crc32();
            byte[] checksum = crc.ComputeHash(Encoding.ASCII.GetBytes(text));
            return BlowfishStream.Transform(HWID6(hwid), Pad(checksum, cChecksumPadding), true);
        }

        /// <summary>
        /// The HW_ID with its first byte appended.
        /// </summary>
        static byte[] HWID6(S63Value hwid)
        {
            byte[] bytes = hwid.Bytes;
            return bytes.Concat(new[] { bytes[0] }).ToArray();
        }

        /// <summary>
        /// Pads to 8 bytes with the padding value repeated, e.g. a 5-byte key with three 0x03.
        /// </summary>
        static byte[] Pad(byte[] value, int padding)
        {
            return value.Concat(Enumerable.Repeat((byte)padding, 8 - value.Length)).ToArray();
        }

        static bool IsHex(string value)
        {
            return value.All(Uri.IsHexDigit);
        }

        public override string ToString()
        {
            return PermitEntry;
        }
        #endregion
    }
}
