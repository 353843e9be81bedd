namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Rules on pairs of zones (see GBounds.ZoneTest) for the end points of a segment.
    /// </summary>
    public static class ZoneTest
    {
        /// <summary>
        /// True when the segment between points in these zones cannot touch the box: both ends lie
        /// beyond the same side.
        /// </summary>
        public static bool IsSafe(Zone a, Zone b)
        {
            return (a & b) != Zone.Inside;
        }

        public static bool CanCross(Zone a, Zone b)
        {
            return !IsSafe(a, b);
        }
    }
}
