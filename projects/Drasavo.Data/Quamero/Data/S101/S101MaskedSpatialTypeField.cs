namespace Quamero.Data.S101
{
	/// <summary>
	/// Masked spatial type field class.
	/// If the map represented on the screen is completely or partially covered by less detailed datasets, System Proceedures are required to prevent the Display from containing more than a single ‘view’ of the seabed at the coverage boundary.
	/// Some spatial objects of less detailed datasets are to be masked by more detailed data. 
	/// </summary>
	public class S101MaskedSpatialTypeField : S101ReferenceRecordBaseIdentificationField
	{
		private RecordUpdateInstruction muin;
        /// <summary>
        /// Index 0 means the referenced record identifier is read from the start of the field.
        /// </summary>
        public S101MaskedSpatialTypeField(S101FieldArea fieldArea)
			: base(new S101BinaryReferenceRecordIdentifier(fieldArea, 0))
		{
			// The update instruction is the one byte-sized value read after the base reference
			// identifier.
			muin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
		}
		/// <summary>
		/// remove/amend record instruction
		/// </summary>
		public RecordUpdateInstruction RecordUpdateInstruction { get { return muin; } }
	}
}
