using Drasavo.Data.General;
using System;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Reads a 14 or 28 byte S63 UserPermit.txt value
    /// </summary>
    public class UserPermit
    {
        #region Private Fields

        S63Value data;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct the object with a byte array
        /// </summary>
        /// <param name="permitData"></param>
        public UserPermit(byte[] permitData)
        {
            // A 28 byte array is taken as the ASCII hex form; a 14 byte array is raw and is
            // rebuilt from its hex string so both paths hold the same representation.
            if (permitData.Length != 14 && permitData.Length != 28)
            {
                throw new ArgumentOutOfRangeException("permitData", "Must be 14 or 28 bytes in length");
            }

            data = new S63Value(permitData);

            // Only the 14 byte case is rebuilt here, so Bytes and Ascii report the same permit
            // whichever length was passed in.
            if (permitData.Length != 28)
            {
                data = new S63Value(data.HexString);
            }
        }

        /// <summary>
        /// Construct the object with a Permit in String form
        /// </summary>
        /// <param name="permitString"></param>
        public UserPermit(string permitString)
        {
            // The string form is always the 28 character hex text; the raw 14 byte form can only
            // come in through the byte array constructor.
            if (permitString.Length != 28)
            {
                throw new ArgumentOutOfRangeException("permitString", "Must be 28 characters in length");
            }

            data = new S63Value(permitString);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the permit in byte form
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return data.Bytes;
            }
        }

        /// <summary>
        /// Get the permit in 28 byte ASCII form
        /// </summary>
        public string Ascii
        {
            get
            {
                return data.AsciiBytes;
            }
        }
        #endregion
    }
}
