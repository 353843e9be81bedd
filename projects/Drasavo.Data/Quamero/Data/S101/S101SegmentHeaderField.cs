/*
 * Reads a segment header field whose only value, the interpolation, comes from one GetB11 call.
 */
namespace Quamero.Data.S101
{
	public class S101SegmentHeaderField : S101BaseField
	{
		private Interpolation intp;
		public S101SegmentHeaderField(S101FieldArea fieldArea)
		{
			intp = (Interpolation)fieldArea.GetB11(ref offset);
		}
		public Interpolation Interpolation { get { return intp; } }
	}
}
