using Quamero.Data.S100;
using Quamero.Data.S104;
using Quamero.Data.S111;
using Quamero.Data.S102;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quamero.SkiaUI.Utils.S100
{
    /// <summary>
    /// Keeps all reading data for one location.
    /// </summary>
    public class S100ReadingsAtForecast
    {
        /// <summary>
        /// Bathymetry values for this location.
        /// </summary>
        public S102Reading BathymetricSurface { get; set; } // S102 uses 2d-array[,] for its depthValues.

        // S104:
        public double? Longitude { get; set; } // could be NOT_SET
        public double? Latitude { get; set; } // could be NOT_SET

        // All of these properties are found at ::S104_WaterLevel and ::S101_ENCDataSetDiscoveryMetadata
        public string DateTimeOfFirstRecord { get; set; }
        public string DateTimeOfLastRecord { get; set; }

        /// <summary>
        /// In seconds
        /// </summary>
        public int TimeRecordIntervalSeconds { get; set; }

        /// <summary>
        /// For selected index (eg., selectedRecordIndex), this will provide the time in GMT, based on DateTimeOfFirstRecord.
        /// </summary>
        /// <param name="index">Item index to retrieve.</param>
        /// <returns>The time value for the record index.</returns>
        public DateTime? GetTimestamp(int index)
        {
            // Each call parses both record strings again; a null, empty or malformed value makes
            // the whole lookup return null.
            var DateTimeOfFirstRecordDate = ParseISO8601DateTime(this.DateTimeOfFirstRecord);
            if (!DateTimeOfFirstRecordDate.HasValue)
            {
                Console.WriteLine("Invalid DateTimeOfFirstRecord");
                return null;
            }

            // The last record time is checked only for validity; the index is never bounded by it,
            // so an index past the end still yields a time.
            var DateTimeOfLastRecord = ParseISO8601DateTime(this.DateTimeOfLastRecord);
            if (!DateTimeOfLastRecord.HasValue)
            {
                Console.WriteLine("Invalid DateTimeOfLastRecord");
                return null;
            }

            // A zero or negative interval would make every index map to the first record time, so
            // it is refused.
            if (TimeRecordIntervalSeconds <= 0)
            {
                Console.WriteLine("TimeRecordIntervalSeconds must be greater than 0.");
                return null;
            }

            // Calculate the date based on the index
            DateTime? stampDate = DateTimeOfFirstRecordDate?.AddSeconds(index * TimeRecordIntervalSeconds);

            // Index 3 with a 600 s interval and first record 20250616T010000Z gives 01:30:00 UTC.
            // index * interval is int arithmetic, so very large products wrap before AddSeconds.
            return stampDate.Value;
        }

        /// <summary>
        /// Example:
        /// string iso8601String = "20250616T010000Z";
        /// var ts = ParseISO8601DateTime(iso8601String);
        /// Console.WriteLine(ts.HasValue ? ts.Value.ToString("yyyy-MM-dd HH:mm:ss 'UTC'") : "Invalid format.");
        /// </summary>
        /// <param name="datetime">Format: "{year}{monthNumber}{dayNumber}'T'{hour24Format}{minuteNumber}{secondNumber}'Z'"</param>
        /// <returns></returns>
        private DateTime? ParseISO8601DateTime(string datetime)
        {
            // 'Z' represents UTC
            string format = "yyyyMMdd'T'HHmmss'Z'";

            // TryParseExact demands exactly eight date digits, 'T', six time digits and 'Z';
            // AdjustToUniversal makes the result Kind Utc.
            if (DateTime.TryParseExact(datetime, format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime result))
            {
                return result;
            }
            else
            {
                Console.WriteLine("Invalid format.");
                return null;
            }
        }

        /// <summary>
        /// Keyed by record index, matching the index passed to GetTimestamp.
        /// </summary>
        public Dictionary<int, S104Reading> WaterLevels { get; set; } = new Dictionary<int, S104Reading>();

        public Dictionary<int, S111Reading> SurfaceCurrents { get; set; } = new Dictionary<int, S111Reading>();
    }
}
