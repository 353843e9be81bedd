/*
 * Rectangular area given by its top, left, bottom and right edges as doubles.
 */
namespace Quamero.Data.DataModel
{
    public class BoundsQuery
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Bottom { get; set; }
        public double Right { get; set; }
    }
}
