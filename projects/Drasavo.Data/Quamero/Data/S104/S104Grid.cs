/*
 * Holds a time series of water level grids, one two-dimensional [row, column] array per group
 * number, sharing a single origin, spacing and size from the base grid. GetTimestamp and GetIndex
 * convert between group numbers and times using the first record time and the record interval.
 * GetReadings lays out and caches a group's readings with indices and positions. CalculateExtents
 * gives every cell a bounds box and maps it to that cell's reading in each group, which
 * GetReadingsAt then searches by point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.Navigation;
using Quamero.Data.S100;
using Drasavo.IO.Spatial;

namespace Quamero.Data.S104
{
    /// <summary>
    /// Represents a single water level reading for a specific location and time.
    /// </summary>
    public class S104Reading : S100Reading
    {
        public float waterLevelHeight { get; set; }

        public float waterLevelTrend { get; set; }

        /// <summary>
        /// The trend is truncated to an integer first, so 1.9 still reads as falling, and any value
        /// other than 1 or 2 reports steady.
        /// </summary>
        public static string GetTrendDescription(float trend)
        {
            switch ((int)trend)
            {
                case 1: return "Falling ↓";
                case 2: return "Rising ↑";

                default: return "Steady";
            }
        }
    }

    public class WaterLevel : S100_Grid
    {
        /// <summary>
        /// Static, so one value applies to every WaterLevel.
        /// </summary>
        public static float FillValue { set; get; } = -9999f;

        // Store readings in a SingleBounds : dictionary of readings at a specific point and time.
        public Dictionary<GBounds, Dictionary<int, S104Reading>> BoundsReadings { private set; get; } = new();

        private string cellName = null;

        public WaterLevel(string filePath)
        {
            cellName = cellName = Path.GetFileNameWithoutExtension(filePath);
            // Values and the reading cache start empty; the decoder fills Values by group number.
            Values = new Dictionary<int, S104Reading[,]>();
            readingsDictionary = new Dictionary<int, HashSet<S104Reading>>();
        }

        public Dictionary<int, S104Reading[,]> Values { get; private set; }

        public string DateTimeOfFirstRecord { get; set; }

        public string DateTimeOfLastRecord { get; set; }

        public int TimeRecordIntervalSeconds { get; set; }

        public string CellName
        {
            get
            {
                return cellName;
            }
        }

        public DateTime? GetTimestamp(int index)
        {
            DateTime? start = ParseISO8601DateTime(DateTimeOfFirstRecord);

            if (!start.HasValue)
            {
                Console.WriteLine("Invalid DateTimeOfFirstRecord");
                return null;
            }

            DateTime? end = ParseISO8601DateTime(DateTimeOfLastRecord);
            if (!end.HasValue)
            {
                Console.WriteLine("Invalid DateTimeOfLastRecord");
                return null;
            }

            if (TimeRecordIntervalSeconds <= 0)
            {
                Console.WriteLine("TimeRecordIntervalSeconds must be greater than 0.");
                return null;
            }

            // Index times interval is added to the first record time, so index 2 with an interval
            // of 1800 s gives the start plus one hour. The last record time is parsed only to
            // check its format.
            DateTime? nextInterval = start?.AddSeconds(index * TimeRecordIntervalSeconds);

            return nextInterval;
        }

        /// <summary>
        /// Returns -1 when the time lies before the first record. The
        /// result rounds down to whole intervals.
        /// </summary>
        public int GetIndex(DateTime dateTime)
        {
            // An unparseable first record time gives -1, as does a time before it.
            DateTime? start = ParseISO8601DateTime(DateTimeOfFirstRecord);

            if (!start.HasValue)
            {
                return -1;
            }

            if (start.HasValue)
            {
                var duration = dateTime.Subtract(start.Value);

                if (duration >= TimeSpan.Zero)
                {
                    // The seconds are truncated before the integer division, so 5400 s with a 3600
                    // s interval gives 1; an interval of 0 throws DivideByZeroException.
                    return (int)duration.TotalSeconds / TimeRecordIntervalSeconds;
                }
            }

            return -1;
        }

        private DateTime? ParseISO8601DateTime(string datetime)
        {
            // Accepts only an eight-digit date, a literal T, a six-digit time and a literal Z,
            // read with the invariant culture and kept as UTC. A null or differently shaped string
            // prints a message and gives null.
            if (DateTime.TryParseExact(datetime, "yyyyMMdd'T'HHmmss'Z'", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime parsedDateTime))
            {
                return parsedDateTime;
            }
            else
            {
                Console.WriteLine("Invalid format.");
                return null;
            }
        }

        public HashSet<S104Reading> GetReadings(int index)
        {
            HashSet<S104Reading> readings = null;

            // A cached set is returned unchanged, even if NY, NX or origin have changed since it
            // was built.
            if (readingsDictionary.TryGetValue(index, out readings))
            {
                return readings;
            }

            int counter = 0;

            {
                // When the group number is absent, this empty set is returned and not cached.
                readings = new HashSet<S104Reading>();

                if (Values.TryGetValue(index, out S104Reading[,] sc_104data))
                {
                    for (int y = 0; y < NY; y++)
                    {
                        for (int x = 0; x < NX; x++)
                        {
                            var reading = sc_104data[y, x];
                            reading.ix = x;
                            reading.iy = y;
                            readings.Add(reading);
                            // The running number follows row-major order, i = y × NX + x.
                            reading.i = counter;
                            reading.CellName = cellName;

                            counter++;

                            double lon = x * Dx;
                            double lat = y * Dy;

                            double latitude = origin.Y + lat;
                            double longitude = origin.X + lon;

                            reading.GeogPosition = new GeogPosition(latitude, longitude, true);
                        }
                    }

                    // Cached only after the whole array has been laid out.
                    readingsDictionary[index] = readings;
                }
            }

            return readings;
        }

        public S104Reading GetSingle104Reading(int index, int t)
        {
            (int i, int j) = base.GetIndecesFor(index);

            if (Values.TryGetValue(t, out S104Reading[,] sc_104data))
            {
                try
                {
                    // Uses [row, column] order. An index outside the array, including -1, is
                    // caught and gives null; otherwise the reading is stamped with the cell name
                    // before return.
                    var d = sc_104data[j, i];
                    d.CellName = cellName;
                    return d;
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Returns the SingleReading at the given longitude/latitude/time
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="timestamp">Index for a SingleReading at a PointInTime</param>
        /// <returns></returns>
        public S104Reading GetReadingAt(double lon, double lat, int? timestamp = null)
        {
            (int i, int j) = base.GetIndecesFor(lon, lat);

            if (i == -1 || j == -1)
            {
                return null; // Out of bounds
            }

            if (!timestamp.HasValue)
            {
                // With no time given, the first key the dictionary enumerates is used; First
                // throws when Values is empty.
                timestamp = Values.Keys.First();
            }

            if (Values.TryGetValue(timestamp.Value, out S104Reading[,] sc_104data))
            {
                return sc_104data[j, i];
            }

            return null;
        }


        /// <summary>
        /// Returns the 104 reading for each timestamp at the cell whose bounds contain the given point
        /// </summary>
        /// <param name="gPoint"></param>
        /// <returns></returns>
        public Dictionary<int, S104Reading> GetReadingsAt(GPoint gPoint)
        {
            Dictionary<int, S104Reading> bounds = new Dictionary<int, S104Reading>();

            // Linear scan in which the first bounds containing the point wins; with no match, the
            // new empty dictionary is returned. A match returns the stored dictionary itself, so
            // changes to it show in BoundsReadings.
            foreach (GBounds gBounds in BoundsReadings.Keys)
            {
                if (gBounds.Contains(gPoint))
                {
                    bounds = BoundsReadings[gBounds];
                    break;
                }
            }

            return bounds;
        }

        /// <summary>
        /// Gets each timestamp as an integer
        /// </summary>
        /// <returns></returns>
        public int[] GetTimeStamps()
        {
            // These are the group numbers used as keys, not times; GetTimestamp turns one into a
            // time.
            return Values.Keys.ToArray();
        }

        public void CalculateExtents()
        {
            for (int y = 0; y < NY; y++)
            {
                for (int x = 0; x < NX; x++)
                {
                    double lon = x * Dx;
                    double lat = y * Dy;

                    double latitude = origin.Y + lat;
                    double longitude = origin.X + lon;

                    GeogPosition singlePosition = new GeogPosition(latitude, longitude, true);

                    // Each box reaches half a spacing either side of the cell position, so Dx 0.01
                    // gives a width of 0.01 centred on it; top lies below the position in y and
                    // bottom above it.
                    double left = singlePosition.Point.x - (Dx / 2);
                    double right = singlePosition.Point.x + (Dx / 2);
                    double top = singlePosition.Point.y - (Dy / 2);
                    double bottom = singlePosition.Point.y + (Dy / 2);

                    GBounds gBounds = new GBounds(left, top, right, bottom);

                    // One dictionary per cell, keyed by group number, replaces any entry already
                    // stored under equal bounds.
                    Dictionary<int, S104Reading> allSinglesAtSpot = new Dictionary<int, S104Reading>();
                    BoundsReadings[gBounds] = allSinglesAtSpot;

                    foreach (int i in GetTimeStamps())
                    {
                        S104Reading reading = Values[i][y, x];
                        // All groups' readings at this cell share one position object. Each group
                        // array must hold at least NY × NX non-null readings.
                        reading.GeogPosition = singlePosition;
                        reading.SetExtent(Dx, Dy);

                        allSinglesAtSpot[i] = reading;
                    }
                }
            }
        }

        /// <summary>
        /// Cache of laid-out readings per group number, filled by GetReadings.
        /// </summary>
        private Dictionary<int, HashSet<S104Reading>> readingsDictionary { get; }
    }
}
