using Quamero.Data.S100;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Drasavo.Data.Navigation;

namespace Quamero.Data.S111
{
    /// <summary>
    /// Represents a single surface current reading for a specific location and time.
    /// </summary>
    public class S111Reading : S100Reading
    {
        public float surfaceCurrentSpeed { set; get; }

        public float surfaceCurrentDirection { get; set; }
    }

    /// <summary>
    /// Surface current grid holding one 2D reading array per time group. Readings get their
    /// positions only when a group is first requested.
    /// </summary>
    public class SurfaceCurrentGrid : S100_Grid
    {
        public SurfaceCurrentGrid()
        {
            Values = new Dictionary<int, S111Reading[,]>();
            readingsDictionary = new Dictionary<int, HashSet<S111Reading>>();
        }

        public double FillValue = -9999D;

        public string DateTimeOfFirstRecord { get; set; }

        public string DateTimeOfLastRecord { get; set; }

        public int TimeRecordIntervalSeconds { get; set; }


        /// <summary>
        /// Time of a group number, keyed as Values, is the first record time plus (number - 1) ×
        /// interval, e.g. interval 3600 and group 3 give start + 2 h. The last record time is
        /// checked for format only and does not bound the number.
        /// </summary>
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

            DateTime? nextInterval = start?.AddSeconds((index - 1) * TimeRecordIntervalSeconds);

            return nextInterval;
        }

        /// <summary>
        /// Gives the group number, keyed as Values. The total difference is tested, and dates
        /// before the first record give -1. An interval of 0 makes the division throw.
        /// </summary>
        public int GetIndex(DateTime dateTime)
        {
            DateTime? start = ParseISO8601DateTime(DateTimeOfFirstRecord);

            if (!start.HasValue)
            {
                return -1;
            }

            if (start.HasValue)
            {
                var duration = dateTime.Subtract(start.Value);

                if (duration.TotalSeconds >= 0)
                {
                    // The cast applies to TotalSeconds before dividing, so the result rounds down,
                    // e.g. 7 h 30 min = 27000 s with a 3600 s interval gives 7, group 8.
                    return (int)duration.TotalSeconds / TimeRecordIntervalSeconds + 1;
                }
            }

            return -1;
        }

        private DateTime? ParseISO8601DateTime(string datetime)
        {
            // Only the compact form yyyyMMddTHHmmssZ, with no separators, is accepted. Forms with
            // dashes or colons give null.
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


        /// <summary>
        /// Direct access to the 2D data arrays [latitude, longitude], keyed by group number.
        /// Group number 1 = first time.
        /// </summary>
        public Dictionary<int, S111Reading[,]> Values { get; private set; }

        /// <summary>
        /// A group's readings are built once and cached. An unknown index returns null and caches
        /// nothing. Positions are written onto the same objects held in Values, so GetReadingAt
        /// sees them too.
        /// </summary>
        public HashSet<S111Reading> GetReadings(int index)
        {
            HashSet<S111Reading> readings = null;

            if (readingsDictionary.TryGetValue(index, out readings))
            {
                return readings;
            }

            if (Values.TryGetValue(index, out S111Reading[,] sc_111data))
            {
                readings = new HashSet<S111Reading>();
                readingsDictionary[index] = readings;

                for (int y = 0; y < NY; y++)
                {
                    for (int x = 0; x < NX; x++)
                    {

                        var reading = sc_111data[y, x];
                        readings.Add(reading);

                        // Position is origin plus whole steps, e.g. x = 3 and Dx = 0.01 give
                        // origin.X + 0.03.
                        double lon = x * Dx;
                        double lat = y * Dy;

                        double latitude = origin.Y + lat;
                        double longitude = origin.X + lon;

                        reading.GeogPosition = new GeogPosition(latitude, longitude, true);
                    }
                }

            }

            return readings;
        }

        /// ════════════════════════════════════════════════════════════════════
        /// Internal
        /// ════════════════════════════════════════════════════════════════════

        private Dictionary<int, HashSet<S111Reading>> readingsDictionary { get; }

        /// <summary>
        /// Returns the SingleReading at the given longitude/latitude/time
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="timestamp">Index for a SingleReading at a PointInTime</param>
        /// <returns></returns>
        public S111Reading GetReadingAt(double lon, double lat, int? timestamp = null)
        {
            (int i, int j) = base.GetIndecesFor(lon, lat);

            if (i == -1 || j == -1)
            {
                return null; // Out of bounds
            }

            if (!timestamp.HasValue)
            {
                // First() throws InvalidOperationException when Values is empty.
                timestamp = Values.Keys.First();
            }

            if (!Values.ContainsKey(timestamp.Value))
            {
                return null;
            }


            // Arrays are [row, column] with rows along latitude, so j comes first.
            return Values[timestamp.Value][j, i];
        }
    }
}
