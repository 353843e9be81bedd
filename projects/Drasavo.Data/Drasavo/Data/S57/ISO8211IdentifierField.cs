/*
 * Carries the record identifier stored in field 0001, either as a two-byte binary value or as five
 * ASCII digits. The binary flag chooses the reader in the parsing constructor and the writer in
 * EncodeField, so a value round-trips only when both sides use the same flag.
 */
using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    public class ISO8211IdentifierField : S57BaseField
    {
        #region Class Fields
        ushort recordID;
        bool binaryEncoding;
        const string cTag = "0001";
        #endregion

        #region Constructor
        public ISO8211IdentifierField(ushort recordID, bool binary)
        {
            this.recordID = recordID;
            this.binaryEncoding = binary;
        }

        public ISO8211IdentifierField(FieldArea fieldArea, bool binary)
        {
            int offset = 0;
            if (binary)
            {
                recordID = fieldArea.GetB12(ref offset);
            } else
            {
                // Five digits such as 00042 give 42. Text that does not parse gives 0, and the int
                // is then cast to ushort.
                recordID = (ushort)fieldArea.GetIntN(ref offset, 5);
            }
            
            binaryEncoding = binary;
        }
        #endregion

        #region Class Properties
        public ushort RecordID
        {
            get
            {
                return recordID;
            }

            set
            {
                recordID = value;
            }
        }


        #endregion

        #region Class Methods
        #region Output Methods
        public string ToCSVString()
        {
            return string.Format("ISO 8211 Record Identifier,{0}", RecordID);
        }

        /// <summary>
        /// Binary mode writes two bytes; text mode writes a five-character number.
        /// </summary>
        public override FieldArea EncodeField()
        {
            using (var fieldAreaEncoder = new FieldAreaEncoder())
            {
                if (binaryEncoding)
                {
                    fieldAreaEncoder.AddB12(RecordID);
                }
                else
                {
                    fieldAreaEncoder.AddIn(RecordID, 5);
                }

                return fieldAreaEncoder.ToField(cTag, false);
            }
        } 
        #endregion
        #endregion
    }
}
