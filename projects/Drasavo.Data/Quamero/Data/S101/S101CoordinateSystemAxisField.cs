/*
 * Reads the axis list of a CSAX field as (type, unit) pairs in file order.
 */
using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// CSAX: repeated axis type and unit of measure pairs (b11 each).
    /// </summary>
    public class S101CoordinateSystemAxisField : S101BaseField
    {
        private List<KeyValuePair<AxisType, AxisUnitOfMeasure>> axes = new List<KeyValuePair<AxisType, AxisUnitOfMeasure>>();

        public S101CoordinateSystemAxisField(S101FieldArea fieldArea)
        {
            // Each pass reads two codes; a field with no pairs before its terminator leaves the
            // list empty. The casts keep undefined codes as raw numbers.
            while (fieldArea.NotEndOfField(offset))
            {
                AxisType axty = (AxisType)fieldArea.GetB11(ref offset);
                AxisUnitOfMeasure axum = (AxisUnitOfMeasure)fieldArea.GetB11(ref offset);
                axes.Add(new KeyValuePair<AxisType, AxisUnitOfMeasure>(axty, axum));
            }
        }

        public List<KeyValuePair<AxisType, AxisUnitOfMeasure>> Axes { get { return axes; } }
    }
}
