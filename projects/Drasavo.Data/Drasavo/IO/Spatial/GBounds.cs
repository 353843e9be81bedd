using System;
using System.Collections.Generic;
using System.Globalization;

namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// An axis aligned box in degrees (or projected units): left/right are x (longitude),
    /// top/bottom are y (latitude), top being the larger. Kept blittable: it is part of the layout
    /// handed to the native spatial library. The empty box holds NaN on every side, so the first
    /// Extend takes the point as it is.
    /// </summary>
    public partial struct GBounds
    {
        // In the order Summary.Save writes them (and the constructor takes them): the .jeix
        // summary is read back as GBounds structs straight from the file.
        public double left;
        public double bottom;
        public double right;
        public double top;

        public static readonly GBounds Empty = new GBounds(double.NaN, double.NaN, double.NaN, double.NaN);
        public static readonly GBounds World = new GBounds(-180.0, -90.0, 180.0, 90.0);
        public static readonly GBounds Zeroed = new GBounds(0.0, 0.0, 0.0, 0.0);

        private const double MetresPerNauticalMile = 1852.0;

        public GBounds()
        {
            left = top = right = bottom = double.NaN;
        }

        /// <summary>
        /// Takes (left, bottom, right, top); the two latitudes may come in either order, the larger
        /// becomes top.
        /// </summary>
        public GBounds(double left, double bottom, double right, double top)
        {
            this.left = left;
            this.right = right;
            if (bottom > top)
            {
                this.top = bottom;
                this.bottom = top;
            }
            else
            {
                this.top = top;
                this.bottom = bottom;
            }
        }

        // --- Corners and measures

        public GPoint TopLeft { get { return new GPoint(left, top); } }
        public GPoint TopRight { get { return new GPoint(right, top); } }
        public GPoint BottomLeft { get { return new GPoint(left, bottom); } }
        public GPoint BottomRight { get { return new GPoint(right, bottom); } }

        public double Width { get { return right - left; } }
        public double Height { get { return top - bottom; } }

        /// <summary>
        /// Width times height; NaN while the bounds are empty.
        /// </summary>
        public double Area { get { return (right - left) * (top - bottom); } }

        /// <summary>
        /// True while no side has been set (see Empty).
        /// </summary>
        public bool AreEmpty
        {
            get { return double.IsNaN(left) || double.IsNaN(right) || double.IsNaN(top) || double.IsNaN(bottom); }
        }

        public bool AreDefined { get { return !AreEmpty; } }

        /// <summary>
        /// True when the box runs past the 180 meridian (left east of right, or a side beyond 180).
        /// </summary>
        public bool CrossesDateline
        {
            get { return left > right || right > 180.0 || left < -180.0; }
        }

        // --- Building

        public static GBounds Calcbounds(IEnumerable<GPoint> points)
        {
            GBounds b = Empty;
            b.Extend(points);
            return b;
        }

        public void Extend(double x, double y)
        {
            if (double.IsNaN(left) || x < left) left = x;
            if (double.IsNaN(right) || x > right) right = x;
            if (double.IsNaN(bottom) || y < bottom) bottom = y;
            if (double.IsNaN(top) || y > top) top = y;
        }

        public void Extend(GPoint point)
        {
            Extend(point.x, point.y);
        }

        public void Extend(IEnumerable<GPoint> points)
        {
            if (points == null) return;
            foreach (GPoint p in points)
            {
                Extend(p.x, p.y);
            }
        }

        /// <summary>
        /// Grows to hold the other box; an empty box adds nothing.
        /// </summary>
        public void Extend(GBounds other)
        {
            if (other.AreEmpty) return;
            Extend(other.left, other.bottom);
            Extend(other.right, other.top);
        }

        /// <summary>
        /// Grows every side outward by the given amount.
        /// </summary>
        public void Expand(double amount)
        {
            left -= amount;
            right += amount;
            bottom -= amount;
            top += amount;
        }

        /// <summary>
        /// Brings bounds built from longitudes wrapped into [0, 360) back to -180..180: a box wholly
        /// east of 180 is shifted by 360, one spanning 180 keeps left east of right.
        /// </summary>
        public void Minimise()
        {
            if (AreEmpty) return;
            if (left >= 180.0)
            {
                left -= 360.0;
                right -= 360.0;
            }
            else if (right > 180.0)
            {
                right -= 360.0;
            }
        }

        /// <summary>
        /// A copy grown by the distance on every side: one nautical mile is one minute of latitude,
        /// and longitude is widened by 1/cos of the latitude furthest from the equator.
        /// </summary>
        public GBounds GetExpandedByNauticalMiles(double nauticalMiles)
        {
            double dLat = nauticalMiles / 60.0;
            double maxLat = Math.Min(89.0, Math.Max(Math.Abs(top), Math.Abs(bottom)) + dLat);
            double dLon = dLat / Math.Cos(maxLat * Math.PI / 180.0);
            return new GBounds(left - dLon, Math.Max(-90.0, bottom - dLat), right + dLon, Math.Min(90.0, top + dLat));
        }

        public GBounds Clone()
        {
            return this;
        }

        public GBounds Clone(double dx, double dy)
        {
            return new GBounds(left + dx, bottom + dy, right + dx, top + dy);
        }

        // --- Tests

        public bool Contains(double x, double y)
        {
            return x >= left && x <= right && y >= bottom && y <= top;
        }

        public bool Contains(GPoint point)
        {
            return Contains(point.x, point.y);
        }

        public bool Contains(GBounds other)
        {
            return other.left >= left && other.right <= right && other.bottom >= bottom && other.top <= top;
        }

        /// <summary>
        /// True when the boxes overlap or touch.
        /// </summary>
        public bool Intersects(GBounds other)
        {
            return left <= other.right && right >= other.left && bottom <= other.top && top >= other.bottom;
        }

        /// <summary>
        /// True when the other box overlaps this one once shifted a whole turn east or west, i.e.
        /// the two meet across the 180 meridian.
        /// </summary>
        public bool IntersectsAcrossDateLine(GBounds other)
        {
            return Clone(-360.0, 0).Intersects(other) || Clone(360.0, 0).Intersects(other);
        }

        /// <summary>
        /// True when the segment from start to end passes through the box (Cohen-Sutherland
        /// clipping on the zones of its ends).
        /// </summary>
        public bool Intersects(GPoint start, GPoint end)
        {
            double x0 = start.x, y0 = start.y, x1 = end.x, y1 = end.y;
            Zone z0 = ZoneTest(x0, y0);
            Zone z1 = ZoneTest(x1, y1);
            for (int i = 0; i < 8; i++)
            {
                if (z0 == Zone.Inside || z1 == Zone.Inside) return true;
                if (!Spatial.ZoneTest.CanCross(z0, z1)) return false;
                Zone z = z0;
                double x, y;
                if ((z & Zone.Above) != 0) { x = x0 + (x1 - x0) * (top - y0) / (y1 - y0); y = top; }
                else if ((z & Zone.Below) != 0) { x = x0 + (x1 - x0) * (bottom - y0) / (y1 - y0); y = bottom; }
                else if ((z & Zone.Right) != 0) { y = y0 + (y1 - y0) * (right - x0) / (x1 - x0); x = right; }
                else { y = y0 + (y1 - y0) * (left - x0) / (x1 - x0); x = left; }
                x0 = x; y0 = y;
                z0 = ZoneTest(x0, y0);
            }
            return false;
        }

        /// <summary>
        /// The zone of the point relative to this box: Inside, or the OR of the sides it lies beyond.
        /// </summary>
        public Zone ZoneTest(double x, double y)
        {
            Zone z = Zone.Inside;
            if (x < left) z |= Zone.Left;
            else if (x > right) z |= Zone.Right;
            if (y > top) z |= Zone.Above;
            else if (y < bottom) z |= Zone.Below;
            return z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "L:{0} T:{1} R:{2} B:{3}", left, top, right, bottom);
        }
    }
}
