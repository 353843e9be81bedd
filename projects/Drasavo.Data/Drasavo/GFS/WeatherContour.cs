/*
 * Holds the positions of one contour line at a single value, with helpers that test whether its
 * ends meet, drop repeated points and build a fresh copy of the positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    public class WeatherContour
    {
        public WeatherContour(double val)
        {
            Value = val;
            Positions = new List<GeogPosition>();
        }

        public double Value { get; private set; }

        public List<GeogPosition> Positions { get; private set; }

        public GeogPosition First => Positions.FirstOrDefault();

        public GeogPosition Last => Positions.LastOrDefault();

        public bool IsClosed
        {
            get
            {
                if (Positions.Count >= 3)
                {
                    var first = Positions.FirstOrDefault();
                    var last = Positions.LastOrDefault();

                    // Coordinates must match exactly, so ends that are merely very close do not
                    // count as closed.
                    if (first.Latitude == last.Latitude && first.Longitude == last.Longitude)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only consecutive duplicates are dropped, so a ring whose last point repeats the first
        /// stays closed; the kept positions are the same objects, not copies.
        /// </summary>
        public WeatherContour CloneNoDuplicates()
        {
            var retVal = new WeatherContour(Value);
            GeogPosition prev = null;

            foreach(var item in Positions)
            {
                if (prev != null && item.Latitude == prev.Latitude && item.Longitude == prev.Longitude)
                    continue;

                retVal.Positions.Add(item);
                prev = item;
            }

            return retVal;
        }
        private List<GeogPosition> line;
        /// <summary>
        /// Built once from Positions on first read; positions added afterwards do not appear in it.
        /// </summary>
        public List<GeogPosition> Line
        {
            get
            {
                if (line == null)
                {
                    line = new List<GeogPosition>();
                    foreach (var item in Positions)
                        line.Add(new GeogPosition(item.Latitude, item.Longitude, true));
                }
                return line;
            }
        }

        /// <summary>
        /// True if we should join the line up.
        /// </summary>
        public Boolean CanCloseLine
        {
            get
            {
                // Reads the backing field, so this is false until Line has been read at least
                // once; after that the ends count as closable when their great-circle distance is
                // under 200.
                if (line == null || line.Count < 2) return false;
                var beginLine = new GeogPosition(Line.First().Latitude, Line.First().Longitude, true);
                var endLine = new GeogPosition(Line.Last().Latitude, Line.Last().Longitude, true);
                return beginLine.GCDistTo(endLine) < 200;
            }
        }
    }
}
