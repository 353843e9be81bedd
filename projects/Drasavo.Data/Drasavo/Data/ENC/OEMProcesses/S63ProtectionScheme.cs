/*
 * Decrypts a 24-byte licence block through the native Decryption library and derives licence
 * option bits and an HWID from the result. The key is a password built from a GUID string plus an
 * optional suffix. State is static and shared: CypherBytes is the input, licenceBytes caches the
 * last decrypted output, and strHWID caches the HWID. Setting CypherBytes clears both caches
 * through Clear. GetOptionIsEnabled and HWID decrypt with MachineInfo.MachineGUID, so
 * MachineInfo's Impersonate and IMONumber change the key. Failures are caught and yield an empty
 * string or a default buffer instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Linq;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC.OEMProcesses
{
    public static class S63ProtectionScheme
    {
        /// <summary>
        /// Returns a pointer to unmanaged memory; DecryptS63Bytes(byte[], string) copies exactly 24
        /// bytes out of it.
        /// </summary>
        [DllImport("Decryption",
            CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "DecryptBytes", ExactSpelling = true)]
        public static extern IntPtr DecryptBytes(byte[] password, byte[] cypher);

        [DllImport("Decryption",
            CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "FreeBytes", ExactSpelling = true)]
        public static extern void FreeBytes(IntPtr bytes);

        /// <summary>
        /// Decrypt s63 format bytes
        /// </summary>
        /// <param name="cypherBytes">Cipher Bytes</param>
        /// <returns></returns>
        public static string DecryptS63Bytes(byte[] cypherBytes)
        {
            // Despite its name, this holds the decrypted licence text keyed by the current
            // MachineGUID.
            string machineGuid = string.Empty;

            try
            {
                machineGuid = DecryptS63BytesToString(cypherBytes, MachineInfo.MachineGUID);
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex, "DecryptS63Bytes ERROR");
            }
            return machineGuid;
        }

        /// <summary>
        /// Decrypt s63 format bytes for the specified machine guid string
        /// </summary>
        /// <param name="cypherBytes">Cipher bytes</param>
        /// <param name="machineGuid">Machine guid</param>
        /// <returns></returns>
        public static string DecryptS63Bytes(byte[] cypherBytes, string machineGuid, bool value = true)
        {
            string machineGuidDecrypted = string.Empty;

            try
            {
                // Same as the overload above, but the key is supplied by the caller rather than
                // read from MachineInfo.
                machineGuidDecrypted = DecryptS63BytesToString(cypherBytes, machineGuid);
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex, "DecryptS63Bytes ERROR");
            }
            return machineGuidDecrypted;
        }

        /// <summary>
        /// Get the options bytes
        /// </summary>
        /// <param name="machineGUID"></param>
        /// <param name="cypherBytes"></param>
        /// <returns></returns>
        public static byte[] GetLicenceOptions(string machineGUID, byte[] cypherBytes=null)
        {
            // A null argument falls back to the shared CypherBytes.
            if (cypherBytes == null)
            {
                cypherBytes = CypherBytes;
            }

            // With two arguments this binds to the byte[] overload, since a candidate without
            // unused optional parameters is preferred, so the raw 24 decrypted bytes come back.
            byte[] decryptedBytes = DecryptS63Bytes(cypherBytes, machineGUID);
            byte[] options = new byte[4];

            // The option flags are the first four decrypted bytes.
            for (int i = 0; i < 4; i++)
            {
                options[i] = decryptedBytes[i];
            }
            return options;
        }
        /// <summary>
        /// Determine if the current option is enabled
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public static bool GetOptionIsEnabled(Quamero.Option option)
        {
            bool isEnabled = false;

            try
            {
                // The return value is ignored; the call is made for its side effect of refreshing
                // licenceBytes, which the loop below reads, so this call must come first.
                DecryptS63Bytes(CypherBytes, MachineInfo.MachineGUID);
                byte[] optionBytes = new byte[4];

                for (int i = 0; i < 4; i++)
                {
                    optionBytes[i] = licenceBytes[i];
                }

                // BitArray numbers bits from the least significant bit of byte 0, so option value
                // 10 reads bit 2 of optionBytes[1]. Only indexes 0 to 31 exist; a larger one
                // throws, is caught, and yields false.
                BitArray options = new BitArray(optionBytes);
                isEnabled = options[(int)option];

            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
            return isEnabled;
        }

        /// <summary>
        /// Decrypts the cipher bytes to a string
        /// </summary>
        /// <param name="cypherBytes"></param>
        /// <param name="inStrKey"></param>
        /// <returns></returns>
        public static string DecryptS63BytesToString(byte[] cypherBytes, string inStrKey)
        {
            string finalString = string.Empty;
            try
            {
                byte[] decryptedArray = DecryptS63Bytes(cypherBytes, inStrKey);
                // ASCII decoding gives one character per byte, so 24 decrypted bytes become a
                // 24-character string, which the HWID length check depends on.
                finalString = System.Text.Encoding.ASCII.GetString(decryptedArray);
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex, "DecryptS63BytesToString ERROR");
            }

            return finalString;
        }

        /// <summary>
        /// Decrypt s63 format bytes using the specified 'in' string (i.e. machineguid, or hwid)
        /// </summary>
        /// <param name="cypherBytes">the cypher bytes</param>
        /// <param name="inStrKey">the 'in' string</param>
        /// <returns></returns>
        public static byte[] DecryptS63Bytes(byte[] cypherBytes, string inStrKey)
        {
            // Output buffer, returned unchanged when the cipher is not exactly 24 bytes.
            byte[] decrptBytes = new byte[24] { (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0 };
            try
            {
                if (cypherBytes != null && cypherBytes.Count() == 24)
                {
                    string machineGUID = string.Empty;
                    string machineGUID8 = string.Empty;
                    // Key layout: the first 36 characters, the length of hyphenated GUID text,
                    // form the GUID, and the rest, capped at 8 characters, is the suffix. A
                    // 43-character key gives a 7-character suffix; a 50-character key keeps
                    // characters 36 to 43.
                    if (inStrKey.Length > 36)
                    {
                        machineGUID = inStrKey.Substring(0, 36);
                        machineGUID8 = inStrKey.Substring(36, inStrKey.Length - 36);
                        if (inStrKey.Length <= 44)
                        {
                            machineGUID8 = inStrKey.Substring(36, inStrKey.Length - 36);
                        }
                        else
                        {
                            machineGUID8 = inStrKey.Substring(36, 8);
                        }
                    }
                    else
                    {
                        machineGUID = inStrKey;
                    }

                    Guid machineGUIDinBytes;
                    byte[] password = new byte[24];

                    // The 16 GUID bytes fill password[0..15] and the ASCII suffix fills from index
                    // 16; 8 characters exactly fill the 24 bytes. Unparsable text copies neither
                    // part.
                    if (Guid.TryParse(machineGUID, out machineGUIDinBytes))
                    {
                        byte[] machGuidBytes = machineGUIDinBytes.ToByteArray();
                        machineGUIDinBytes.ToByteArray().CopyTo(password, 0);
                        if (!string.IsNullOrEmpty(machineGUID8))
                        {
                            System.Text.Encoding.ASCII.GetBytes(machineGUID8).CopyTo(password, 16);
                        }
                        
                    }
                   
                    // Copies 24 bytes from the native result into the output buffer.
                    Marshal.Copy(DecryptBytes(password, cypherBytes), decrptBytes, 0, 24);
                }
                // Save the decrypted bytes so we don't have to calculate for load requests each time
                licenceBytes = decrptBytes;
            }
            catch
            {

            }

            // Returns this call's output on success. If an exception hits before the cache is
            // assigned, it returns whatever the previous call left in licenceBytes.
            return licenceBytes;
        }


        public static byte[] CypherBytes 
        { 
            get 
            { 
                return cypherBytes; 
            } 
            set 
            {  
                // Clearing before storing keeps the cached licence bytes and HWID from describing
                // the old cipher.
                Clear();
                cypherBytes = value;
            } 
        }
        /// <summary>
        /// Computed once and cached. Without a 24-byte cipher it falls back to MachineGUID;
        /// otherwise it takes characters 5 to 9 of the text decrypted with MachineGUID.
        /// </summary>
        public static string HWID
        {
            get
            {
                if (string.IsNullOrEmpty(strHWID))
                {
                    if(CypherBytes == null || CypherBytes.Count() < 24)
                    {
                        strHWID = MachineInfo.MachineGUID;
                    }
                    else
                    {
                        // HWID  bytes 5-9 (0 based) from decode of cypherBytes with machine guid as key
                        string stringMachineID = DecryptS63Bytes(CypherBytes);
                        // Any other length leaves strHWID empty, so the next read tries again.
                        if (stringMachineID.Length == 24)
                        {
                            strHWID = stringMachineID.Substring(5, 5);
                        }
                    }
                }
                return strHWID;
            }
        }

        /// <summary>
        /// TEST-ONLY
        /// Set the S-57 licence ID
        /// </summary>
        /// <param name="strValue"></param>
        public static void SetHWID(string strValue)
        {
            // The override lasts until Clear or a new CypherBytes; an empty value lets the getter
            // recompute.
            strHWID = strValue;
        }
            
        /// <summary>
        /// Clear all previous properties
        /// </summary>
        public static void Clear()
        {
            licenceBytes = null;
            strHWID = string.Empty;
        }

        /// <summary>
        /// Last decrypted output, shared by GetOptionIsEnabled and DecryptS63Bytes.
        /// </summary>
        private static byte[] licenceBytes = null;
        private static string strHWID = string.Empty;

        private static byte[] cypherBytes;
    }

   
}
