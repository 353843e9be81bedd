using Drasavo.Data.Navigation;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// Holds a cell's bounds with longitudes normalised to the 0–360 range (a right edge past the
    /// prime meridian continues above 360), so cells crossing the antimeridian compare on one scale.
    /// </summary>
    public class NormalisedENCBounds
    {
        public NormalisedENCBounds(IS57ENC enc)
        {
            this.CellName = enc.CellName;
            var top = enc.Bounds.top;
            var bottom = enc.Bounds.bottom;
            var left = GeogPosition.NormalizeAngle360(enc.Bounds.left);
            // Example: left -170 becomes 190; a cell spanning 170 to -170 then has left 170 and
            // right 190.
            var right = GeogPosition.NormalizeAngle360(enc.Bounds.right);
            if (right < left)
            {
                right += 360;
            }

            this.Bounds = new GBounds(left, bottom, right, top);


        }

        public string CellName { get; set; }
        public GBounds Bounds { get; set; }
    }
}
