using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
	/// <summary>
	/// S-57 ISO-8211 Vector Record Identifier for Record Name and Record ID Number in the S57 File Body Region
	/// </summary>
	public class S57BinaryIdentifier : S57Identifier
	{
		#region Constructors

		/// <summary>
		/// Decode
		/// </summary>
		public S57BinaryIdentifier(FieldArea fieldArea)
		{
			int offset = 0;
			this.rcnm = (RecordName)fieldArea.GetB11(ref offset);
			this.iRCID = fieldArea.GetB14(ref offset);
			// The key is taken from the first 5 raw field bytes, the same bytes just read as RCNM
			// and RCID.
			this.recordIdentifier =  fieldArea.GetObjectIdentifier(0, 5);
		}

		/// <summary>
		/// Encode
		/// </summary>
		public S57BinaryIdentifier(RecordName recordName, uint id)
		{
			this.rcnm = recordName;
			this.iRCID = id;
			// The key is derived by encoding and reading back the same 5 bytes so it matches the
			// decoded form exactly.
			using (var fe = new FieldAreaEncoder())
			{
				this.EncodeToField(fe);
				var fa = fe.ToField("VRID", false);
				this.recordIdentifier = fa.GetObjectIdentifier(0, 5);
			}
		}

		/// <summary>
		/// Encode
		/// </summary>
		public override void EncodeToField(FieldAreaEncoder fieldEncoder)
		{
			fieldEncoder.AddB11((byte)this.rcnm);
			fieldEncoder.AddB14(this.iRCID);
		}

		#endregion
	}
}
