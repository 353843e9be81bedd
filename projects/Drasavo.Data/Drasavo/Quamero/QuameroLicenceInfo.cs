/*
 * Fills a licence record from a machine ID and a licence key string. The key is converted to bytes
 * and decrypted against the machine ID through S63ProtectionScheme. HWID and Expiry come from
 * fixed positions in the decrypted text, and Options from bits obtained by GetLicenceOptions.
 * Decode returns the same instance so it can be chained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.IO;

namespace Drasavo.Quamero
{
    public class QuameroLicenceInfo
    {
        public string HWID { get; set; }
        public DateTime Expiry { get; set; }
        public List<int> Options { get; set; }

        public QuameroLicenceInfo()
        {
            Options = new List<int>();
        }

        /// <summary>
        /// Only runs when both inputs are non-empty and the key has at least 40 characters;
        /// otherwise the object is returned unchanged. Options is appended to, so calling Decode
        /// twice on one instance lists each option twice.
        /// </summary>
        public QuameroLicenceInfo Decode(string machineID, string licenceKey)
        {
            if (!string.IsNullOrEmpty(machineID) && !string.IsNullOrEmpty(licenceKey) && licenceKey.Length >= 40)
            {
                try
                {
                    byte[] bytes = ByteArrayConverter.StringToByteArray(licenceKey);

                    string decryptedBytes = S63ProtectionScheme.DecryptS63Bytes(bytes, machineID, true);

                    if (!string.IsNullOrWhiteSpace(decryptedBytes))
                    {
                        // Five characters from index 5; a decrypted string shorter than 10
                        // characters throws, which is handled below.
                        HWID = decryptedBytes.Substring(5, 5);

                        CultureInfo format = new CultureInfo("en-US");
                        // Expiry is set only when the whole decrypted string is exactly 24
                        // characters and the 8 characters from index 11 parse as yyyyMMdd;
                        // otherwise it stays default(DateTime).
                        string expiryDate = decryptedBytes.Substring(11, 8);
                        DateTime expiry;
                        if (decryptedBytes.Length == 24 && DateTime.TryParseExact(expiryDate, "yyyyMMdd",
                            format, DateTimeStyles.None, out expiry))
                        {
                            Expiry = expiry;
                        }
                    }

                    // Reached even when decryption gave no text. Each Option value is used as a
                    // bit index, and an index beyond the array's length throws, leaving Options
                    // holding only the values added before it.
                    BitArray options = new BitArray(S63ProtectionScheme.GetLicenceOptions(machineID, bytes));
                    foreach (Option t in Enum.GetValues(typeof(Option)))
                    {
                        if (options[(int)t])
                        {
                            Options.Add((int)t);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure along the way ends decoding at that step; fields already set
                    // keep their values.
                    new ExceptionHandler(e);
                }
            }
            return this;
        }
    }
}
