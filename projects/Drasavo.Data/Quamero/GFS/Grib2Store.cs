/*
 * Opens a GRIB2 file read-only and shares one stream between a Grib2Input, which scans the
 * records, and a Grib2Data, which reads grid values. The GribFile setter does the opening, so the
 * constructor loads at once; a missing file leaves both readers null and HasData false.
 * ForecastTimes picks the records sharing the first record's parameter number. Timestamps,
 * GetGrib2Records and FindTimestamp key those records by their parsed valid time. Close releases
 * the stream and readers and clears the file name and record cache.
 */
using Drasavo.GFS;
using Drasavo.Data.General;
using Newtonsoft.Json;
using Tortedex.GribCS.Grib2;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Quamero.GFS
{
    public class Grib2Store
    {
        private Grib2Input grib2Input = null;
        private Grib2Data grib2Data = null;
        private FileStream fs = null;
        private string gribFile;
        /// <summary>
        /// Cached deferred LINQ filter, so each enumeration walks grib2Input.Records again rather
        /// than a stored list.
        /// </summary>
        private IEnumerable<Grib2Record> forecastTimes = null;
        private SortedDictionary<DateTime, int> timestampsDictionary = new SortedDictionary<DateTime, int>();

        public Grib2Store(string fullName) {
            GribFile = fullName;
        }

        public Grib2Input Grib2Input
        {
            get
            {
                return grib2Input;
            }
        }

        public Grib2Data Grib2Data => grib2Data;

        public bool HasData => grib2Data != null && grib2Input != null;

        public string GribFile
        {
            get { return gribFile; }
            set {
                gribFile = value;
                
                // If opening or scanning fails, Close undoes the partial setup, which also sets
                // the file name to null and HasData to false. The exception is handed to
                // ExceptionHandler rather than rethrown.
                try {
                    if (File.Exists(gribFile)) {
                        fs = new FileStream(gribFile, FileMode.Open, FileAccess.Read, FileShare.Read);

                        grib2Input = new Grib2Input(fs);
                        grib2Input.scan(false, false);

                        grib2Data = new Grib2Data(fs);
                    }
                }
                catch (Exception ex) {
                    Close();
                    new ExceptionHandler(ex);
                }
            }
        }

        public string GribFileDateTimeRef
        {
            get
            {
                // Null after Close or when built with a null name; otherwise the file's creation
                // date as eight digits, year then month then day.
                if (gribFile != null) {
                    FileInfo fi = new FileInfo(gribFile);
                    return fi.CreationTime.ToString("yyyyMMdd");
                }

                return null;
            }
        }

        public IEnumerable<object> ForecastTimes
        {
            get
            {
                if(forecastTimes != null) {
                    return forecastTimes;
                }

                // Only the first record's parameter number is kept: records with parameter numbers
                // 2, 3, 2, 3 give the first and third. When grib2Input is null nothing is cached,
                // so a later call tries again.
                if(grib2Input != null) {
                    forecastTimes = grib2Input.Records.Cast<Grib2Record>().Where(record => record.PDS.ParameterNumber == (grib2Input.Records[0] as Grib2Record).PDS.ParameterNumber);
                }
                
                return forecastTimes;
            }
        }

        /// <summary>
        /// Maps the parsed valid time to the forecast time. It is filled once, and a duplicate time
        /// keeps the first.
        /// </summary>
        public SortedDictionary<DateTime, int> Timestamps {
            get {
                IEnumerable<object> records = ForecastTimes;

                // DateTime.Parse throws on a converter string that does not parse, whereas
                // GetGrib2Records skips such records.
                if(timestampsDictionary.Count == 0 && records != null) {
                    foreach (Grib2Record record in records) {
                        GribDateTimeConverter converter = new GribDateTimeConverter();
                        DateTime dt = DateTime.Parse((string)converter.Convert(record, record.GetType(), null, CultureInfo.CurrentCulture));
                        if (!timestampsDictionary.ContainsKey(dt))
                            timestampsDictionary.Add(dt, record.PDS.ForecastTime);
                    }
                }

                return timestampsDictionary;
            }
        }

        /// <summary>
        /// Rebuilt on every call, unlike Timestamps, with the record itself as value. Unparseable
        /// times are skipped and the first record for a repeated time wins; an empty map comes back
        /// when there is no input.
        /// </summary>
        public Dictionary<DateTime, object> GetGrib2Records() {
            GribDateTimeConverter converter = new GribDateTimeConverter();
            Dictionary<System.DateTime, object> grib2Records = new Dictionary<DateTime, object>();
            foreach (object record in ForecastTimes ?? Enumerable.Empty<object>()) {
                DateTime dt;
                if (!DateTime.TryParse((string)converter.Convert(record, record.GetType(), null, CultureInfo.CurrentCulture), out dt))
                    continue;
                if (!grib2Records.ContainsKey(dt))
                    grib2Records.Add(dt, record);
            }

            return grib2Records;
        }

        public GribTimestamp FindTimestamp(string datetime) {
            Dictionary<DateTime, object> grib2Records = GetGrib2Records();
            if (grib2Records.Count == 0)
                return null;

            DateTime time;
            // A null, empty or unparseable request falls back to the current local time.
            if (string.IsNullOrEmpty(datetime) || !DateTime.TryParse(datetime, out time)) {
                time = DateTime.Now;
            }
            DateTime closestTimestamp = FindClosestTimestamp(time, grib2Records.Keys.ToArray());
            // Records exist here, so the closest timestamp is always a key.
            int ts = (grib2Records[closestTimestamp] as Grib2Record).PDS.ForecastTime;

            return new GribTimestamp { DateTimeString = closestTimestamp.ToString(WorldWeather.DateTimeFormat), NumericValue = ts };
        }

        /// <summary>
        /// Linear scan by absolute tick distance; the strict less-than keeps the earlier element on
        /// a tie, e.g. target 06:00 with [03:00, 09:00] returns 03:00. An empty or null array
        /// returns the current time, not an element.
        /// </summary>
        public DateTime FindClosestTimestamp(DateTime targetDateTime, DateTime[] timestamps) {
            if (timestamps == null || timestamps.Length == 0) {
                return DateTime.Now;
            }

            DateTime closestTimestamp = timestamps[0];
            TimeSpan smallestDifference = TimeSpan.MaxValue;

            foreach (var timestamp in timestamps) {
                TimeSpan difference = TimeSpan.FromTicks(Math.Abs(timestamp.Ticks - targetDateTime.Ticks));

                if (difference < smallestDifference) {
                    smallestDifference = difference;
                    closestTimestamp = timestamp;
                }
            }

            return closestTimestamp;
        }

        /// <summary>
        /// Each step checks for null, so a second call or a call after a failed open does nothing
        /// more. ForecastTimes then returns null, as both its cache and grib2Input are gone.
        /// </summary>
        public void Close() {
            fs?.Close();
            fs?.Dispose();
            fs = null;
            gribFile = null;

            grib2Data?.closeFile();
            grib2Data = null;

            grib2Input?.closeFile();
            grib2Input = null;
            forecastTimes = null;
        }
    }
}
