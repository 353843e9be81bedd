using System;
using System.Diagnostics;

namespace Quamero.Data.S101
{
	/// <summary>
	/// Multi-point Record Identifier Field
	/// </summary>
	[DebuggerDisplay("RecordIdentifier={RecordIdentifier},RVER={RecordVersion},RUIN={RecordUpdateInstruction}")]
	public class S101MultiPointRecordIdentifierField : S101BaseRecordIdentificationField
	{
		private int rver;
		private RecordUpdateInstruction ruin;
        /// <summary>
        /// The base constructor consumes the record identifier, and rver and ruin are then read
        /// from where it stopped.
        /// </summary>
        public S101MultiPointRecordIdentifierField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
		{
			// The record version must be read before the update instruction, because they sit in
			// that order in the field.
			rver = fieldArea.GetB12(ref offset);
			ruin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
		}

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
