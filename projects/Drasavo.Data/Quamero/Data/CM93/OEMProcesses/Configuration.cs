/*
 * Builds the OEM configuration that pairs a CM93 system id with its user key. The id can come from
 * a machine-derived string, through InitialiseManagedId and InitialiseFromId, where the key is
 * generated by the native ExportUserKey call. It can also come from an existing key file, through
 * InitialiseFromKey, which reads both id and key from the file's "User" section. SetExternalData
 * attaches an optional lookup and returns the same instance for chaining.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.Data.Utils;

namespace Quamero.Data.CM93.OEMProcesses
{
    public class OEMConfig
    {
        internal const string quamero = "quamero";
        internal const string cUserKey = "User.usr";

        /// <summary>
        /// Builds an id of the form "{identifier} {infix}{macid} {number:d4}", e.g. "quamero
        /// quamero" is not produced: "acme" with number 7 gives "acme quamero&lt;guid without
        /// dashes&gt; 0007".
        /// </summary>
        public static OEMConfig InitialiseManagedId(string identifier = quamero, int number = 0)
        {
            // Dashes are removed from the machine GUID text, so a 36-character GUID becomes 32
            // characters in the id.
            var macid = MachineInfo.MachineGUID.Replace("-", "");

            var infix = "";
            // The infix is added only when the identifier is non-null and does not already start
            // with "quamero", so the prefix never appears twice.
            if(!(identifier == null || identifier.StartsWith(quamero)))
                infix = quamero;

            // The d4 format pads the number to at least four digits: 7 gives "0007", and 12345
            // stays "12345". A null identifier renders as empty, which leaves a leading space.
            var externalId = $"{identifier} {infix}{macid} {number:d4}";

            return InitialiseFromId(externalId);
        }

        public static OEMConfig InitialiseFromId(string externalId)
        {
            // The key is then derived from this system id through the native call, so the id
            // string fixes the key.
            var systemId = new CM93SystemId(externalId);
            var config = new OEMConfig
            {
                SystemId = systemId,
                UserKey = UserKey.Create(systemId),
            };
            return config;
        }

        public static OEMConfig InitialiseFromKey(Stream keyStream)
        {
            // The SystemId comes from the key file itself, not from this machine.
            var userKey = UserKey.Read(keyStream);
            var config = new OEMConfig
            {
                SystemId = userKey.SystemId,
                UserKey = userKey
            };
            return config;
        }

        public CM93SystemId SystemId { get; private set; }
        public UserKey UserKey { get; private set; }
        public Func<string, string, string> ExternalExchangeSetLookup { get; private set; }
        /// <summary>
        /// True exactly when a lookup has been set through SetExternalData.
        /// </summary>
        public bool DataLookupIsExternal => ExternalExchangeSetLookup != null;

        public OEMConfig SetExternalData(Func<string, string, string> lookup)
        {
            // Overwrites any earlier lookup; passing null makes DataLookupIsExternal false again.
            ExternalExchangeSetLookup = lookup;
            return this;
        }

    }

    public class UserKey
    {
        // CMGBaseEx.dll cannot be had: stubs/CMGBaseEx stands in (refuses).
        static Int32 ExportUserKey(
            byte[] systemid,
            Int32 systemLength,
            byte[] userKeyFileData,
            out Int32 userKeyFileDataLen) => global::CMGBaseEx.NativeMethods.ExportUserKey(systemid, systemLength, userKeyFileData, out userKeyFileDataLen);

        /// <summary>
        /// The native key bytes go through a MemoryStream into Read, so the result is parsed
        /// exactly as a key file would be.
        /// </summary>
        public static UserKey Create(CM93SystemId systemId)
        {
            using (var ms = new MemoryStream())
            {
                var (keyBytes, length) = GetKeyBytes(systemId);
                // Only the reported number of bytes is written; the rest of the 1024-byte buffer
                // is left out.
                ms.Write(keyBytes, 0, length);
                ms.Position = 0;
                return Read(ms);
            }
        }

        public static UserKey Read(Stream stream)
        {
            // These empty defaults remain if parsing fails before the values are assigned.
            var systemID = string.Empty;
            var key = string.Empty;
            try
            {
                var iniFile = IniFile.OpenRead(stream);
                // Only the section named "User" is read; any other section is ignored.
                var section = iniFile.Section("User");

                if (section == null)
                    throw new InvalidDataException("Given input not in expected format");

                systemID = section["SystemID"];
                key = section["UserKey"];
            }
            catch (Exception ex)
            {
                // The catch does not rethrow, so when ExceptionHandler returns, a UserKey is built
                // from whatever values were assigned, possibly both empty.
                var handler = new ExceptionHandler(ex);
            }

            return new UserKey(new CM93SystemId(systemID), key);
        }

        public UserKey(CM93SystemId systemId, string key)
        {
            SystemId = systemId;
            Key = key;
        }

        public CM93SystemId SystemId { get; set; }
        public string Key { get; set; }

        /// <summary>
        /// Write regenerates the bytes from SystemId through the native call instead of writing
        /// Key, so a changed Key does not affect the output.
        /// </summary>
        public void Write(Stream stream)
        {
            var (keyBytes, length) = GetKeyBytes(SystemId);
            stream.Write(keyBytes, 0, length);
        }

        static (byte[] keyBytes, int length) GetKeyBytes(CM93SystemId systemId)
        {
            var systemIdBytes = systemId.IdBytes;
            // Fixed 1024-byte buffer; the native call reports through userKeyFileDataLen how many
            // bytes it filled, and only that count is used by the callers.
            var keyData = new byte[1024];
            ExportUserKey(systemIdBytes, systemIdBytes.Length, keyData, out var userKeyFileDataLen);
            return (keyData, userKeyFileDataLen);
        }
    }
}
