/*
 * Reads every integer 2D coordinate in its field area into an array, in file order.
 */
using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// C2IL: repeated 2D coordinates (Y, X) up to the field terminator.
    /// </summary>
    public class S101Coordinate2DIntegerListField : S101BaseField
    {
        private S101Point2[] points;

        public S101Coordinate2DIntegerListField(S101FieldArea fieldArea)
        {
            List<S101Point2> list = new List<S101Point2>();
            // offset starts at 0, so a field with nothing before its terminator yields an empty
            // array; each pass reads one Y, X pair and stores it as (x, y).
            while (fieldArea.NotEndOfField(offset))
            {
                int y = fieldArea.GetB24(ref offset);
                int x = fieldArea.GetB24(ref offset);
                list.Add(new S101Point2(x, y));
            }
            points = list.ToArray();
        }

        public S101Point2[] Points { get { return points; } }
    }
}
