/*
 * One pressure level and the positions along its contour line.
 */
namespace Quamero.Data.DataModel
{
    public class PressureContour
    {
        public double Value { get; set; }

        public Position[] Positions { get; set; }

    }
}
