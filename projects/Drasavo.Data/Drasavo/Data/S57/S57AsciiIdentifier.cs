using Quamero.Data.IHO;
using System;

namespace Drasavo.Data.S57
{
	/// <summary>
	/// S-57 ISO-8211 Vector Record Identifier for Record Name and Record ID Number in the S57 File Body Region
	/// </summary>
	public class S57AsciiIdentifier : S57Identifier
	{
		#region Constructors

		/// <summary>
		/// Decode
		/// </summary>
		public S57AsciiIdentifier(FieldArea fieldArea)
		{
			// The ASCII form holds a 2-character record name followed by a 10-character RCID.
			int offset = 0;
			string s = fieldArea.GetISO8859String(ref offset, 2);
			this.rcnm = AsciiToRecordName.ToRecordName(s);

			string s1 = fieldArea.GetISO8859String(ref offset, 10);
			uint num = default(uint);

			// An RCID text that does not parse as an unsigned integer leaves RCID at 0 instead of
			// failing.
			if (uint.TryParse(s1, out num))
			{
				this.iRCID = num;
			}
			this.MakeID();
		}

		/// <summary>
		/// Encode
		/// </summary>
		public S57AsciiIdentifier(RecordName record, uint id)
		{
			this.rcnm = record;
			this.iRCID = id;
			this.MakeID();
		}

		/// <summary>
		/// Encodes both the record_name and rec_id_nbr fields together.
		/// This is needed if encoding as a field with a FieldArea instance.
		/// </summary>
		public override void EncodeToField(FieldAreaEncoder fieldEncoder)
		{
			fieldEncoder.AddISO8859String(AsciiToRecordName.ToAscii(this.rcnm));
			// The cast to int turns RCIDs above int.MaxValue negative before encoding.
			fieldEncoder.AddIn((int)this.iRCID, 10);
		}

		/// <summary>
		/// Builds a 5-byte key: the record name byte, then the RCID bytes in host (little-endian)
		/// order, folded big-endian into a ulong; e.g. name 130 and RCID 1 give bytes 82 01 00 00
		/// 00.
		/// </summary>
		private void MakeID()
		{
			byte[] b = new byte[5];
			b[0] = (byte)this.rcnm;

			var tmp = BitConverter.GetBytes(this.iRCID);
			tmp.CopyTo(b, 1);

			this.recordIdentifier = 0;
			for (int index = 0; index < 5; index++)
			{
				this.recordIdentifier = (this.recordIdentifier << 8) | b[index];
			}
		}

		#endregion
	}
}
