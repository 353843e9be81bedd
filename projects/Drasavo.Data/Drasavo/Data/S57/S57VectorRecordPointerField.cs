/*
 * Reads and writes the VRPT list of vector pointers. Each entry is 9 bytes: a 5-byte record name
 * followed by orientation, usage, topology and mask bytes. Decoding and encoding use the same byte
 * order, so a decoded field re-encodes with its entries in the same order.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.S57
{
	/// <summary>
	/// VRPT Vector Record Pointer field, between Feature and Spatial records
	/// </summary>
	public class S57VectorRecordPointerField : S57BaseField
	{
		#region Constructors

		const int cPointerSubFieldByteCount = 9;

		public S57VectorRecordPointerField(FieldArea fieldArea)
		{
			// Integer division drops any remainder, so a 19-byte field gives 2 pointers and the
			// last byte is not read.
			int length = fieldArea.DirectoryEntry.FieldLength / cPointerSubFieldByteCount;

			this.pointers = new VectorPointer[length];

			int offset = 0;
			for (int i = 0; i < length; i++)
			{
				var name = fieldArea.GetObjectIdentifier(ref offset, 5);
				int o = fieldArea.GetB11(ref offset);
				int u = fieldArea.GetB11(ref offset);
				int t = fieldArea.GetB11(ref offset);
				int m = fieldArea.GetB11(ref offset);

				// The VectorPointer constructor takes topology before orientation and usage,
				// unlike the byte order in the field.
				this.pointers[i] = new VectorPointer(name, (TopologyIndicator)t, (Orientation)o, (UsageIndicator)u, (MaskIndicator)m);
			}
		}


		public S57VectorRecordPointerField(IEnumerable<VectorPointer> pointers)
		{
			// ToArray takes a snapshot, so later changes to the source sequence do not reach this
			// field.
			this.pointers = pointers.ToArray();
		}
		#endregion

		#region Properties

		/// <summary>
		/// VRID references
		/// </summary>
		VectorPointer[] pointers;
		/// <summary>
		/// Returns the internal array itself; changing its elements changes what EncodeField
		/// writes.
		/// </summary>
		public VectorPointer[] Pointers
		{
			get
			{
				return this.pointers;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Encodes the pointer references in the S-57 format
		/// </summary>
		public override FieldArea EncodeField()
		{
			using (var fe = new FieldAreaEncoder())
			{
				foreach (var q in this.pointers)
				{
					// This byte order must match the decoding constructor: name, orientation,
					// usage, topology, mask.
					fe.AddObjectIdentifier(q.Name, 5);
					fe.AddB11((byte)q.Orientation);
					fe.AddB11((byte)q.UsageIndicator);
					fe.AddB11((byte)q.TopologyIndicator);
					fe.AddB11((byte)q.MaskIndicator);
				}
                return fe.ToField(FieldTag.VRPT.ToString(), false);
			}
		}

		/// <summary>
		/// Outputs the identifier as CSV for debugging
		/// </summary>
		public string ToCSVString()
		{
			string[] values = new string[this.pointers.Length];

			for (int i = 0; i < this.pointers.Length; i++)
			{
				values[i] = string.Format("Vector record pointer,{0},{1},{2},{3},{4},{5} ", i,
					this.pointers[i].Name, this.pointers[i].Orientation, this.pointers[i].UsageIndicator,
					this.pointers[i].TopologyIndicator, this.pointers[i].MaskIndicator);
			}

			// Gives one line per pointer, joined with CRLF; each line ends with a space from the
			// format string, and an empty list gives an empty string.
			return string.Join("\r\n", values);
		}

		#endregion
	}
}
