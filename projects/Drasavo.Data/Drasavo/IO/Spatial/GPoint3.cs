namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// A point with a third value (a sounding depth or a height): x is longitude, y latitude.
    /// </summary>
    public struct GPoint3
    {
        public double x;
        public double y;
        public double z;

        public GPoint3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}, {2}", x, y, z);
        }
    }
}
