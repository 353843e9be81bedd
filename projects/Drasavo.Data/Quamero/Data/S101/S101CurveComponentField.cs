using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// CUCO: repeated curve references (RRNM b11, RRID b14) each with its orientation (ORNT b11).
    /// </summary>
    public class S101CurveComponentField : S101ReferenceRecordBaseIdentificationField
    {
        private Orientation ornt;

        /// <summary>
        /// Each entry starts where the previous one stopped reading, until the field ends.
        /// </summary>
        public static List<S101CurveComponentField> GetFields(S101FieldArea fieldArea)
        {
            List<S101CurveComponentField> list = new List<S101CurveComponentField>();
            int offsetIndex = 0;
            do
            {
                S101CurveComponentField f = new S101CurveComponentField(fieldArea, offsetIndex);
                list.Add(f);
                offsetIndex = f.offset;
            }
            while (fieldArea.NotEndOfField(offsetIndex));
            return list;
        }

        public S101CurveComponentField(S101FieldArea fieldArea, int index = 0) : base(new S101BinaryReferenceRecordIdentifier(fieldArea, index))
        {
            offset = index + 5;
            ornt = (Orientation)fieldArea.GetB11(ref offset);
        }

        public Orientation Orientation { get { return ornt; } }
    }
}
