using System.Globalization;

namespace Drasavo.Data
{
    /// <summary>
    /// A point on the projected plane or the screen (X across, Y down or north by context).
    /// </summary>
    public struct Point
    {
        public double X;
        public double Y;

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
}
