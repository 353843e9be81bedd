using System;
using System.Collections.Generic;
using System.Linq;

using Drasavo.IO.Spatial;

namespace Drasavo.Data.Query
{
    /// <summary>
    /// Splits a line of longitude/latitude points where it crosses the 180° meridian, so each part
    /// can be searched or drawn without wrapping round the world.
    /// </summary>
    public static class PointsCollectionSplitter
    {
        /// <summary>
        /// True when a leg spans more than 180° of longitude, i.e. goes the short way across the
        /// dateline, e.g. from 179°E to 179°W.
        /// </summary>
        public static bool CrossesDateLine(IEnumerable<GPoint> points)
        {
            GPoint? previous = null;
            foreach (var point in points)
            {
                if (previous.HasValue && Math.Abs(point.x - previous.Value.x) > 180.0)
                {
                    return true;
                }
                previous = point;
            }
            return false;
        }

        /// <summary>
        /// The parts of the line between crossings. Each crossing leg ends its part at ±180° and
        /// starts the next at ∓180°, at the latitude where the leg meets the meridian.
        /// </summary>
        public static List<List<GPoint>> DateLineSplit(List<GPoint> points)
        {
            var parts = new List<List<GPoint>>();
            var part = new List<GPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                if (i > 0 && Math.Abs(points[i].x - points[i - 1].x) > 180.0)
                {
                    var from = points[i - 1];
                    var to = points[i];
                    double edge = from.x > 0 ? 180.0 : -180.0;
                    // Unwrap the far point onto the near side to interpolate the crossing.
                    double toX = to.x + (from.x > 0 ? 360.0 : -360.0);
                    double t = (edge - from.x) / (toX - from.x);
                    double y = from.y + t * (to.y - from.y);
                    part.Add(new GPoint(edge, y));
                    parts.Add(part);
                    part = new List<GPoint>() { new GPoint(-edge, y) };
                }
                part.Add(points[i]);
            }
            if (part.Count > 0)
            {
                parts.Add(part);
            }
            return parts;
        }
    }
}
