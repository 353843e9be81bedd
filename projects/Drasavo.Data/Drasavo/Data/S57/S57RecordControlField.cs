/*
 * Holds the update instruction, start index and count that control a record's pointer or
 * coordinate list. These are read from or written to a field laid out as a B11 instruction, a B12
 * index and a B12 count. The field tag is kept so that encoding writes under the same tag the
 * field was decoded from or given.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.S57
{
	/// <summary>
    /// IHO S-57 Vector Record pointer and coordinate control field material
	/// </summary>
	public class S57RecordControlField : S57BaseField, IPointerRecordControl
	{
		#region Constructors

		/// <summary>
		/// Decode
		/// </summary>
		public S57RecordControlField(FieldArea fieldArea)
		{
			int offset = 0;
			this.instruction = (UpdateInstruction)fieldArea.GetB11(ref offset);
			this.index = fieldArea.GetB12(ref offset);
			this.count = fieldArea.GetB12(ref offset);
			// encodingTag still holds its default here and is used only for its type; Enum.Parse
			// throws if the directory tag is not a FieldTag name.
			this.encodingTag = (FieldTag)System.Enum.Parse(this.encodingTag.GetType(), fieldArea.DirectoryEntry.Tag);
		}

		/// <summary>
		/// Encode
		/// </summary>
		public S57RecordControlField(FieldTag encodingTag, UpdateInstruction instruction = UpdateInstruction.Insert, int index = 0, int count = 0)
		{
			this.encodingTag = encodingTag;
			this.instruction = instruction;
			this.index = index;
			this.count = count;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies instruction, index and count from the update but keeps this field's own
		/// encodingTag.
		/// </summary>
		public void UpdateFrom(IPointerRecordControl update)
		{
			this.instruction = update.UpdateInstruction;
			index = update.Index;
			count = update.Count;
		}

		#endregion

		#region Properties

		UpdateInstruction instruction;
		public UpdateInstruction UpdateInstruction
		{
			get
			{
				return this.instruction;
			}
			set
			{
				this.instruction = value;
			}
		}

		/// <summary>
		/// Index to
		/// </summary>
		int index;
		public int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}

		int count;
		public int Count
		{
			get
			{
				return this.count;
			}
			set
			{
				this.count = value;
			}
		}

		FieldTag encodingTag;

		#endregion

		#region Methods

		/// <summary>
		/// Encode the material to a field for the file
		/// </summary>
		public override FieldArea EncodeField()
		{
			using (var fe = new FieldAreaEncoder())
			{
				fe.AddB11((byte)this.instruction);
				// Index and count are cast to ushort, so values above 65535 wrap: 70000 is written
				// as 4464.
				fe.AddB12((ushort)this.index);
				fe.AddB12((ushort)this.count);
				return fe.ToField(encodingTag.ToString(), false);
			}
		}

		/// <summary>
		/// Outputs the identifier as CSV for debugging
		/// </summary>
		public string ToCSVString()
		{
			// The label text is the same whatever encodingTag holds.
			return string.Format("Feature record to spatial record pointer control,{0},{1},{2}",
				this.UpdateInstruction, this.Index, this.Count);
		}
		#endregion
	}
}
