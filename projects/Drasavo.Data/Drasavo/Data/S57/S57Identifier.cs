using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
	/// <summary>
	/// Vector Record Identifier for Record Name and Record ID Number in the S57 File Body Region.
	/// This class simplifies the calculation of pointers between Feature and Spatial records.
	/// </summary>
	public abstract class S57Identifier
	{
		/// <summary>
		/// Record Name [12,7] B(11)
		/// </summary>
		protected RecordName rcnm;

		/// <summary>
		/// RCID the record_id field contained within the spatial record
		/// Record identifier [13,8] B(14)
		/// </summary>
		protected uint iRCID;

		/// <summary>
		/// True IHO Recordidentifier
        /// Identifier generated from the RCNM + RCID values in byte literal order (big-endian)
		/// </summary>
		protected ulong recordIdentifier;

		#region Methods

		/// <summary>
		/// Encodes both the record_name and rec_id_nbr fields together.
		/// The order is fixed and based on the IHO S-57 Vector Record Identifier requirements.
		/// </summary>
		public abstract void EncodeToField(FieldAreaEncoder fieldEncoder);
		#endregion

		#region Properties

		/// <summary>
		/// Record Name is a ID which identifies the record class type to which a vector record belongs.
		/// </summary>
		public RecordName RecordName
		{
			get
			{
				return this.rcnm;
			}
			set
			{
				this.rcnm = value;
			}
		}

		/// <summary>
		/// RCID The record_id field contained within the record.
		/// </summary>
		public uint RecordIdentificationNumber
		{
			get
			{
				return this.iRCID;
			}
			set
			{
				this.iRCID = value;
			}
		}

		/// <summary>
		/// The setter does not recompute from RecordName and RecordIdentificationNumber, so all
		/// three must be kept consistent by the caller.
		/// </summary>
		public ulong RecordIdentifier
		{
			get
			{
				return this.recordIdentifier;
			}
			set
			{
				this.recordIdentifier = value;
			}
		}

		#endregion

		/// <summary>
		/// For example, a record name mapped to "VE" with RCID 12 gives "VE-12".
		/// </summary>
		public override string ToString()
		{
			// Ascii only
			return AsciiToRecordName.ToAscii(rcnm) + "-" + iRCID.ToString();
		}
	}
}
