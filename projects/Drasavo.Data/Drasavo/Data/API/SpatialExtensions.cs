using Drasavo.IO.Spatial;
using System.Numerics;

namespace Drasavo.Data.API
{
    /// <summary>
    /// Do not delete any method. Needed for the native RUST lib.
    /// </summary>
    public static class SpatialExtensions
    {

        /// <summary>
        /// Widens float components to double, so no precision is lost this way.
        /// </summary>
        public static GPoint ToGPoint(this Vector2 v2)
        {
            return new GPoint(v2.X, v2.Y);
        }

        public static Vector2 ToVector2(this GPoint gp)
        {
            // Narrowing to float loses precision on large or finely spaced coordinates.
            return new Vector2((float)gp.x, (float)gp.y);
        }
    }
}
