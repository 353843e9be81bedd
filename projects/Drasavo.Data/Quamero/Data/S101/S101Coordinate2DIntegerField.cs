/*
 * Reads one integer 2D coordinate from its field area, starting at offset 0.
 */
namespace Quamero.Data.S101
{
    /// <summary>
    /// C2IT: one 2D coordinate, Y before X.
    /// </summary>
    public class S101Coordinate2DIntegerField : S101BaseField
    {
        private S101Point2 point;

        public S101Coordinate2DIntegerField(S101FieldArea fieldArea)
        {
            // The field stores Y first; the two reads are swapped back into S101Point2's (x, y)
            // order, so reordering them would transpose the point.
            int y = fieldArea.GetB24(ref offset);
            int x = fieldArea.GetB24(ref offset);
            point = new S101Point2(x, y);
        }

        public S101Point2 Point { get { return point; } }
    }
}
