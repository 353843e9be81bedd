using Drasavo.Data.S57;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.S57
{
	/// <summary>
	/// The Vector Record Identifier field material
	/// </summary>
	public class S57VectorRecordIdentifierField : S57BaseIdentificationField, IVectorRecordId
	{
		#region Constructors

		/// <summary>
		/// Decode
		/// </summary>
		public S57VectorRecordIdentifierField(FieldArea fieldArea) : base(new S57BinaryIdentifier(fieldArea))
		{
			// RVER and RUIN follow the 5 identifier bytes, 1 byte of RCNM and 4 of RCID.
			int offset = 5;
			this.iRVER = fieldArea.GetB12(ref offset);
			this.iRUIN = (UpdateInstruction)fieldArea.GetB11(ref offset);
		}

		/// <summary>
		/// Encode
		/// </summary>
		public S57VectorRecordIdentifierField(S57Identifier id) : base(id)
		{
			// New records start at version 1 with the Insert instruction.
			this.iRVER = 1;
			this.iRUIN = UpdateInstruction.Insert;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Record Version [14,9] B(12)
		/// </summary>
		private int iRVER;
		public int RecordVersion
		{
			get
			{
				return this.iRVER;
			}
			set
			{
				this.iRVER = value;
			}
		}

		/// <summary>
		/// Record Updtae Instruction [15,10] B(11)
		/// </summary>
		private UpdateInstruction iRUIN;
		public UpdateInstruction RecordUpdateInstruction
		{
			get
			{
				return this.iRUIN;
			}
			set
			{
				this.iRUIN = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Encode the material to a field for the file
		/// </summary>
		public override FieldArea EncodeField()
		{
			using (FieldAreaEncoder fae = new FieldAreaEncoder())
			{
				this.Identifier.EncodeToField(fae);
				// The casts truncate silently: RVER above 65535 wraps, and the encoding order must
				// match the decode offsets.
				fae.AddB12((ushort)this.iRVER);
				fae.AddB11((byte)this.iRUIN);
				return fae.ToField(FieldTag.VRID.ToString(), false);
			}
		}

		/// <summary>
		/// Outputs the identifier as CSV for debugging
		/// </summary>
		public string ToCSVString()
		{
			return string.Format("Vector record Identifier,{0},{1},{2},{3},{4}",
				this.RecordIdentifier, this.RecordName, this.RecordIdentificationNumber, this.RecordVersion, this.RecordUpdateInstruction);
		}

		#endregion
	}
}
