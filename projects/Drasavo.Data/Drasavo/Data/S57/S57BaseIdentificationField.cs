using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
	/// <summary>
    /// IHO S-57 Vector Record Identifier field material
	/// </summary>
	public class S57BaseIdentificationField : S57BaseField
	{
		/// <summary>
		/// Shared with the caller, not copied; setting Identifier swaps which identifier all
		/// properties below read.
		/// </summary>
		S57Identifier id;

		public S57BaseIdentificationField(S57Identifier id)
		{
			this.id = id;
		}

		/// <summary>
		/// Record Name [12,7] B(11)
		/// </summary>
		public RecordName RecordName
		{
			get
			{
				return this.id.RecordName;
			}
		}

		/// <summary>
		/// Record identifier Number [13,8] B(14)
		/// </summary>
		public uint RecordIdentificationNumber
		{
			get
			{
				return this.id.RecordIdentificationNumber;
			}
		}

		/// <summary>
		/// The combined RCNM and RCID key used to match pointers to records.
		/// </summary>
		public ulong RecordIdentifier
		{
			get
			{
				return this.id.RecordIdentifier;
			}
		}

		public string RecordIDString()
		{
			return this.id.ToString();
		}

		public S57Identifier Identifier
		{
			get { return this.id; }
			set { this.id = value; }
		}
	}
}
