using Drasavo.Data.General;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quamero.Data.S101
{
	/// <summary>
	/// Point Association Field Class
	/// The Information within a Point Association Field comprises a Referenced Record Identifier and an attribute value.
	/// </summary>
	[DebuggerDisplay("Topi={TopologyIndicator},Xpix={XpixString},Ypix={YpixString} {Ytyp}{Xtyp}")]
	public class S101PointAssoicationField : S101ReferenceRecordBaseIdentificationField
	{
		/// <summary>
		/// Reads one association after another until the field ends. Each entry starts where the
		/// previous one finished, so the list always holds at least one entry.
		/// </summary>
		public static List<S101PointAssoicationField> GetFields(S101FieldArea fieldArea)
		{
			S101PointAssoicationField f;

			List<S101PointAssoicationField> list = new List<S101PointAssoicationField>();

			int offsetIndex = 0;
			do
			{
				f = new S101PointAssoicationField(fieldArea, offsetIndex);
				list.Add(f);
				// The next entry begins at the offset where this one stopped reading.
				offsetIndex = f.offset;
			}
			while (fieldArea.NotEndOfField(offsetIndex));
			return list;
		}

		private TopologyIndicator topi;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="fieldArea">fieldare</param>
		public S101PointAssoicationField(S101FieldArea fieldArea, int index = 0)
			: base(new S101BinaryReferenceRecordIdentifier(fieldArea, index))
		{

			// Reading resumes five bytes past this entry's start, after the reference identifier
			// the base has already read, so each repeated entry is located from its own index.
			offset = index + 5;//base already gets the next one
			topi = (TopologyIndicator)fieldArea.GetB11(ref offset);
		}

		/// <summary>
		/// Gets the Topology Indicator
		/// </summary>
		public TopologyIndicator TopologyIndicator { get { return topi; } }
	}
}
