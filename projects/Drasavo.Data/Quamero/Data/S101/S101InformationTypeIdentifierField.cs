using System;

namespace Quamero.Data.S101
{
	/// <summary>
	/// Information type Identifier Field Class.
	/// Used in the beginning of Information Type Area. 
	/// The list of Information type Identifier field items with information code will each be read and put into InformationTypes list of the Information type Area
	/// </summary>
	public class S101InformationTypeIdentifierField : S101BaseRecordIdentificationField
	{
		private int nitc;
		private int rver;
		private RecordUpdateInstruction ruin;

        /// <summary>
        /// The base constructor reads the record identifier first, and the reads below continue
        /// from the offset it leaves.
        /// </summary>
        public S101InformationTypeIdentifierField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            // The order nitc, rver, ruin follows the field layout. Reordering these reads would
            // shift every value.
            nitc = fieldArea.GetB12(ref offset);
            rver = fieldArea.GetB12(ref offset);
            ruin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
        }
		/// <summary>
		/// numeric information type code
		/// </summary>
		public int NumericInformationTypeCode { get { return nitc; } }

		/// <summary>
		/// record version
		/// </summary>
		public int RecordVersion { get { return rver; } }

		/// <summary>
		/// (record) update instruction
		/// </summary>
		public RecordUpdateInstruction RecordUpdateInstruction { get { return ruin; } }
		/// <summary>
		/// Record Version
		/// </summary>
		public int RVER { get { return RecordVersion; } }
		/// <summary>
		/// update instruction
		/// </summary>
		public RecordUpdateInstruction RUIN { get { return RecordUpdateInstruction; } }
	}
}
