/*
 * Parses one information association field from an S-101 field area. The base class reads the
 * record identifier first. The constructor then reads the association code, the role code and the
 * update instruction. Only when bytes remain in the field does it go on to read an attribute code,
 * attribute index, parent index, attribute update instruction and a UTF-8 attribute value. Any
 * exception while reading is caught and passed to ExceptionHandler, so an object is still built,
 * with the members read so far set and the rest left at their defaults.
 */
using System;

using Drasavo.Data.General;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Information Association Field Class
    /// </summary>
    public class S101InformationAssoicationField : S101BaseRecordIdentificationField
    {
        private int niac;
        private int narc;
        private RecordUpdateInstruction iuin;
        private int natc;
        private int atix;
        private int paix;
        private RecordUpdateInstruction atin;
        private string atval;

        public S101InformationAssoicationField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            #region CODE

            try
            {
                // Order matters: every Get call reads at the inherited offset, starting where the
                // base class left it, and advances it by ref, so reordering these lines shifts
                // every later value.
                niac = fieldArea.GetB12(ref offset);
                narc = fieldArea.GetB12(ref offset);
                iuin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
                // The attribute part is optional: if the field ends after iuin, natc, atix and
                // paix stay 0, atin stays at its default enum value and atval stays null.
                if (fieldArea.NotEndOfField(offset))
                {
                    natc = fieldArea.GetB12(ref offset);
                    atix = fieldArea.GetB12(ref offset);
                    paix = fieldArea.GetB12(ref offset);
                    atin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
                    atval = fieldArea.GetVariableUTF8String(ref offset);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            #endregion
        }

        /// <summary>
        ///numeric information association code
        /// </summary>
        public int NumericInformationAssoicationCode { get { return niac; } }
        /// <summary>
        /// numeric association role code
        /// </summary>
        public int NumericAssoicationRoleCode { get { return narc; } }

        /// <summary>
        /// remove/amend record instruction
        /// </summary>
        public RecordUpdateInstruction UpdateInstruction { get { return iuin; } }
        /// <summary>
        /// numeric attribute code
        /// </summary>
        public int NumericAttributeCode { get { return natc; } }

        /// <summary>
        ///  attribute index
        /// </summary>
        public int AttributeIndex { get { return atix; } }
        /// <summary>
        /// parent index
        /// </summary>
        public int ParentIndex { get { return paix; } }
        /// <summary>
        /// attribute remove/amend record instruction
        /// </summary>
        public RecordUpdateInstruction AttributeUpdateInstruction { get { return atin; } }
        /// <summary>
        /// attribute value
        /// </summary>
        public string AttributeValue { get { return atval; } }
    }
}
