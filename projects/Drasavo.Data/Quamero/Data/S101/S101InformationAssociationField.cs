using System;

using Drasavo.Data.General;

namespace Quamero.Data.S101
{
	/// <summary>
	/// Information Association Field Class
	/// </summary>
	public class S101InformationAssociationField : S101BaseRecordIdentificationField
	{
		private int niac;
		private int narc;
		private RecordUpdateInstruction iuin;
		private int natc;
		private int atix;
		private int paix;
		private RecordUpdateInstruction atin;
		private string atval;

        public S101InformationAssociationField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            #region CODE

            try
            {
                // Fields are read strictly in this order because each read advances offset past
                // the bytes it consumed.
                niac = fieldArea.GetB12(ref offset);
                narc = fieldArea.GetB12(ref offset);
                iuin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
                // The attribute part is optional. When the field ends after the update
                // instruction, the attribute members keep their defaults: zero, and null for
                // AttributeValue.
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
                // A read failure is passed to ExceptionHandler and not rethrown, so the object is
                // still built with whatever members were read before the failure.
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
