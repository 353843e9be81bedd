using System.Collections.Generic;
using System.Diagnostics;

namespace Quamero.Data.S101
{
	[DebuggerDisplay("RingAssociationField Orientation = {Orientation}, UpdateInstruction = {UpdateInstruction}, Usage = {Usage}")]
	public class S101RingAssociationField : S101ReferenceRecordBaseIdentificationField
	{
		private Orientation ornt;
		private UsageIndicator usag;
		private RecordUpdateInstruction raui;

		/// <summary>
		/// Parses every ring association packed in one field. The do-while always yields at least
		/// one entry, and each entry starts at the previous entry's end offset.
		/// </summary>
		public static List<S101RingAssociationField> GetFields(S101FieldArea fieldArea)
		{
			S101RingAssociationField f;

			List<S101RingAssociationField> list = new List<S101RingAssociationField>();

			int offsetIndex = 0;
			do
			{
				// Each entry is parsed from the current index, and its offset marks where the next
				// entry starts.
				f = new S101RingAssociationField(fieldArea, offsetIndex);
				list.Add(f);
				offsetIndex = f.offset;
			}
			while (fieldArea.NotEndOfField(offsetIndex));
			return list;
		}

		/// <summary>
		///  constructor
		/// </summary>
		/// <param name="fieldArea">fieldarea</param>
		public S101RingAssociationField(S101FieldArea fieldArea, int index = 0) : base(new S101BinaryReferenceRecordIdentifier(fieldArea, index))
		{
			// base class has already handled up to xpix, so can jump ahead to next field
			// since using 1 offset instead of above variables
			offset = index + 5;
			// Orientation, usage and update instruction are single reads in fixed order, starting
			// five bytes after this entry's index.
			ornt = (Orientation)fieldArea.GetB11(ref offset);
			usag = (UsageIndicator)fieldArea.GetB11(ref offset);
			raui = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
		}
		/// <summary>
		/// Gets the orientation
		/// </summary>
		public Orientation Orientation { get { return ornt; } }
		/// <summary>
		/// Gets the usage indicator
		/// </summary>
		public UsageIndicator Usage { get { return usag; } }
		/// <summary>
		/// Gets the update instruction
		/// </summary>
		public RecordUpdateInstruction UpdateInstruction { get { return raui; } }
	}
}
