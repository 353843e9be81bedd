/*
 * Reads GRIB2 weather and swell grids and answers point queries and animation requests from them.
 * A lazily created singleton holds three stores, each opened on first use from a file under
 * WorkingFolder. Point queries turn longitude and latitude into flat grid indexes, pick records by
 * forecast time and GRIB parameter codes, decode whole grids and convert units. CreateJsonCache
 * walks every timestamp of both GRIB stores and fills static dictionaries with compressed JSON of
 * the wind and swell grids. Record lookups and decoding run under one static lock, and changes to
 * the current timestamp are pushed to a callback.
 */
namespace Quamero.GFS {
    using Drasavo.Data;
    using Drasavo.Data.General;
    using Drasavo.Data.Utils;
    using Newtonsoft.Json;
    using Tortedex.GribCS.Grib2;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class WorldWeather {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// ask at the same time.
        /// </summary>
        static readonly Lazy<WorldWeather> lazy = new Lazy<WorldWeather>(() => new WorldWeather());
        /// <summary>
        /// Static, so every instance shares it; Monitor locks are reentrant, so locked methods such
        /// as GetWeatherAt can call other locked methods on the same thread without blocking.
        /// </summary>
        static readonly object lockObject = new object();

        /// <summary>
        /// Set this before the first read of Store, SwellStore or StormsStore, because each
        /// combines it into its file path, and Path.Combine throws on null.
        /// </summary>
        public static string WorkingFolder;

        public static WorldWeather Singleton => lazy.Value;

        private Grib2Store store;

        /// <summary>
        /// Opens World.Grb on the first read and reuses it afterwards; the setter lets a caller
        /// swap in another store, and setting null makes the next read reopen the file.
        /// </summary>
        public Grib2Store Store {
            get {
                if (store == null) {
                    var path = Path.Combine(WorkingFolder, "World.Grb");
                    store = new Grib2Store(path);
                }
                return store;
            }
            set => store = value;
        }

        private Grib2Store swellStore;

        /// <summary>
        /// Same lazy pattern as Store, over WorldSwell.Grb; swell lookups index its grid with the
        /// quarter-degree numbering.
        /// </summary>
        public Grib2Store SwellStore {
            get {
                if (swellStore == null) {
                    var path = Path.Combine(WorkingFolder, "WorldSwell.Grb");
                    swellStore = new Grib2Store(path);
                }
                return swellStore;
            }
            set => swellStore = value;
        }

        private StormsStore stormsStore;

        /// <summary>
        /// Same lazy pattern, reading storm_warnings.json.
        /// </summary>
        public StormsStore StormsStore {
            get {
                if (stormsStore == null) {
                    var dataPath = Path.Combine(WorkingFolder, "storm_warnings.json");
                    stormsStore = new StormsStore(dataPath);
                }
                return stormsStore;
            }
            set => stormsStore = value;
        }

        /// <summary>
        /// 'T' and 'Z' are not .NET format specifiers, so they are written literally into the text.
        /// </summary>
        public static string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
        public static string DisplayDateTimeFormat = "d MMM HH:mm";
        /// <summary>
        /// The one-degree grid is 360 columns by 170 rows, and GetDataRowColOneDegree puts latitude
        /// -85 at row 0 and longitude -180 at column 0; the quarter-degree sizes are four times
        /// each.
        /// </summary>
        public static int DATA_COLS = 360;
        public static int DATA_ROWS = 170;
        public static int DATA_COLS_QUARTER_DEGREE = 1440;
        public static int DATA_ROWS_QUARTER_DEGREE = 680;

        /// <summary>
        /// Keyed by the GRIB forecast-time value; each entry holds the compressed JSON that
        /// CreateJsonCache builds for one time step.
        /// </summary>
        public static Dictionary<int, byte[]> WindAnimationDataDictionary = new Dictionary<int, byte[]>();
        public static Dictionary<int, byte[]> SwellAnimationDataDictionary = new Dictionary<int, byte[]>();

        /// <summary>
        /// Starts as the local time in the current culture's default format, with NotifiedBy left
        /// at Adorner.
        /// </summary>
        CurrentTimestamp timestamp = new CurrentTimestamp { Timestamp = DateTime.Now.ToString() };

        public CurrentTimestamp Timestamp {
            get => timestamp;
            // Every assignment, even of an equal value, invokes OnTimestampChanged with the new
            // value; with no callback set, the ?. operator skips the call.
            set {
                timestamp = value;
                OnTimestampChanged?.Invoke(value);
            }
        }
        public OnTimestampChanged OnTimestampChanged { get; set; }

        /// <summary>
        /// In .NET, hh is the 12-hour clock, so a morning hour and the matching evening hour format
        /// the same.
        /// </summary>
        public static string csDateTimeFormat = "yyyy-MM-dd-hh-mm-ss";

        /// <summary>
        /// Assigns through the Timestamp setter so that the change callback fires.
        /// </summary>
        public void HandleCurrentTimestampChange(CurrentTimestamp timestamp) {
            Timestamp = timestamp;
        }

        /// <summary>
        /// Builds a full time series for one point: it returns null when the singleton's store has
        /// no data; otherwise it tags the result with the store timestamp closest to now and adds
        /// one entry per store timestamp, in the dictionary's enumeration order.
        /// </summary>
        public WeatherAtLocation GetWeatherAt(double lon, double lat) {

            if (!Singleton.Store.HasData) {
                return null;
            }

            lock (lockObject) {
                var timestamps = Store.Timestamps;
                var closestTimestamp = Store.FindClosestTimestamp(DateTime.Now, timestamps.Keys.ToArray());

                var wal = new WeatherAtLocation {
                    Latitude = lat,
                    Longitude = lon,
                    TimestampClosest = closestTimestamp.ToString(DateTimeFormat)
                };

                // Computed once and passed down, so every timestamp reuses them; lon 10, lat 20
                // gives 37990 and 605560.
                var index = GetDataIndexOneDegree(lon, lat);
                var index025 = GetDataIndexQuarterDegree(lon, lat);

                foreach (var timestamp in timestamps) {
                    var data = GetWeatherAtTimestamp(lon, lat, timestamp, index, index025);
                    wal.Data.Add(data);
                }

                return wal;
            }
        }

        /// <summary>
        /// Takes a store timestamp pair, the forecast DateTime and its GRIB forecast-time value.
        /// Indexes supplied by GetWeatherAt are used as given, and missing ones are derived from
        /// lon and lat. Wind, pressure, rain and temperature read the one-degree grid, and swell
        /// reads the quarter-degree grid.
        /// </summary>
        public WeatherAtLocationTime GetWeatherAtTimestamp(double lon, double lat, KeyValuePair<DateTime, int> timestamp,
            int? index = null, int? index025 = null) {

            lock (lockObject) {
                var dateTime = timestamp.Key;
                var gribTimestamp = timestamp.Value;
                var i = index ?? GetDataIndexOneDegree(lon, lat);
                var i025 = index025 ?? GetDataIndexQuarterDegree(lon, lat);

                return new WeatherAtLocationTime {
                    Timestamp = dateTime.ToString(DateTimeFormat),
                    Wind = GetWindRecord(gribTimestamp, i),
                    Pressure = GetPressureRecord(gribTimestamp, i),
                    Rain = GetRainRecord(gribTimestamp, i),
                    Temperature = GetTemperatureRecord(gribTimestamp, i),
                    Swell = GetSwellRecord(gribTimestamp, i025)
                };
            }
        }

        /// <summary>
        /// Matches on forecast time and parameter number only: the first record with number 2
        /// becomes U and the first with number 3 becomes V. FirstOrDefault leaves either one null
        /// when nothing matches.
        /// </summary>
        public (Grib2Record, Grib2Record) GetWorldWindDataRecords(int timestamp) {

            lock (lockObject) {

                var uRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                    .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterNumber == 2)
                    .FirstOrDefault();
                var vRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                    .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterNumber == 3)
                    .FirstOrDefault();
                return (uRecord, vRecord);
            }
        }

        /// <summary>
        /// Decodes both whole grids for that time; if the lookup returns a null record, the
        /// getGdsOffset call on it throws NullReferenceException.
        /// </summary>
        public (float[], float[]) GetWorldWindData(int timestamp) {
            lock (lockObject) {
                var (uRecord, vRecord) = GetWorldWindDataRecords(timestamp);
                var uData = Store.Grib2Data.getData(uRecord.getGdsOffset(), uRecord.getPdsOffset());
                var vData = Store.Grib2Data.getData(vRecord.getGdsOffset(), vRecord.getPdsOffset());
                return (uData, vData);
            }
        }

        /// <summary>
        /// Decodes both full grids on every call, then reads one cell from each.
        /// </summary>
        public WindRecord GetWindRecord(int timestamp, int index) {
            var (uData, vData) = GetWorldWindData(timestamp);
            var u = uData[index]; // U-component of wind [m/s]
            var v = vData[index]; // V-component of wind [m/s]

            var (windDirection, windSpeed) = GetWindDirectionSpeed(u, v);

            return new WindRecord {
                Speed = windSpeed,
                Direction = windDirection
            };
        }

        public (double, double) GetWindDirectionSpeed(double uComponent, double vComponent) {
            var windDirection = GetWindDirection(uComponent, vComponent);
            var windSpeed = GetWindSpeed(uComponent, vComponent);
            return (windDirection, windSpeed);
        }

        /// <summary>
        /// atan2(u, v) in degrees is the bearing, clockwise from north, that the wind blows toward;
        /// adding 180 gives the bearing it comes from. Example: u = 5, v = 0 gives 90 + 180 = 270,
        /// a wind from the west.
        /// </summary>
        public double GetWindDirection(double uComponent, double vComponent) {
            var direction = 57.29578 * Math.Atan2(uComponent, vComponent) + 180;
            // These two checks bring a result outside 0 to 360 back into that range.
            if (direction < 0) direction += 360;
            if (direction > 360) direction -= 360;
            return direction;
        }

        public double GetWindSpeed(double uComponent, double vComponent) {
            // Example: u = 3, v = 4 gives 5 m/s, about 9.72 knots.
            var windSpeed = Math.Sqrt(uComponent * uComponent + vComponent * vComponent); // meters/second
            windSpeed *= 1.94384449; // convert meters/second to knots
            return windSpeed;
        }

        /// <summary>
        /// Takes the first record at that time in parameter category 3, without checking parameter
        /// number or level.
        /// </summary>
        public float[] GetWorldPressureData(int timestamp) {
            lock (lockObject) {
                var pressureRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                    .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterCategory == 3)
                    .FirstOrDefault();
                var data = Store.Grib2Data.getData(pressureRecord.getGdsOffset(), pressureRecord.getPdsOffset());
                return data;
            }
        }

        /// <summary>
        /// Returns 0 with empty units when no grid is decoded. Example: 101325 Pa becomes 1013.25
        /// mb.
        /// </summary>
        public BasicRecord GetPressureRecord(int timestamp, int index) {
            var data = GetWorldPressureData(timestamp);
            if (data == null) {
                return new BasicRecord { Value = 0, Units = "" };
            }
            var value = data[index] / 100f; // Pressure in Pa (Pascals or Newtons per square meter), 1mb = 100 Pa -> mb
            return new BasicRecord { Value = value, Units = "mb" };
        }

        /// <summary>
        /// Uses the same filter as GetWorldRainData, surface level type 1 with parameter number 7
        /// or 196, but returns the record instead of its decoded grid.
        /// </summary>
        public Grib2Record GetWorldRainDataRecords(int timestamp) {
            lock (lockObject) {
                var rainRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                  .Where(record =>
                      record.PDS.ForecastTime == timestamp &&
                      record.PDS.TypeFirstFixedSurface == 1 &&
                      (record.PDS.ParameterNumber == 7 || record.PDS.ParameterNumber == 196))
                  .FirstOrDefault();
                return rainRecord;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no record matches; GetRainRecord turns that into a
        /// zero value.
        /// </summary>
        public float[] GetWorldRainData(int timestamp) {
            lock (lockObject) {
                var rainRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                    .Where(record =>
                        record.PDS.ForecastTime == timestamp &&
                        record.PDS.TypeFirstFixedSurface == 1 &&
                        (record.PDS.ParameterNumber == 7 || record.PDS.ParameterNumber == 196))
                    .FirstOrDefault();
                if (rainRecord == null) {
                    return null;
                }
                var data = Store.Grib2Data.getData(rainRecord.getGdsOffset(), rainRecord.getPdsOffset());
                return data;
            }
        }

        public BasicRecord GetRainRecord(int timestamp, int index) {
            var data = GetWorldRainData(timestamp);
            if (data == null) {
                return new BasicRecord { Value = 0, Units = "" };
            }
            // Scales the raw value by 100000 and labels it mm; for example, 0.00002 becomes 2.
            var value = data[index] * 100000f;
            return new BasicRecord { Value = value, Units = "mm" };
        }

        /// <summary>
        /// Category 0, number 0, at the given forecast time; the first match wins, whatever its
        /// level.
        /// </summary>
        public Grib2Record GetWorldTemperatureDataRecords(int timestamp) {
            lock (lockObject) {
                var tempRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                  .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterCategory == 0 && record.PDS.ParameterNumber == 0)
                  .FirstOrDefault();
                return tempRecord;
            }
        }

        /// <summary>
        /// Runs the same category 0, number 0 lookup itself; with no match it returns 0 with empty
        /// units.
        /// </summary>
        public BasicRecord GetTemperatureRecord(int timestamp, int index) {
            lock (lockObject) {
                var tempRecord = Store.Grib2Input.Records.Cast<Grib2Record>()
                        .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterCategory == 0 && record.PDS.ParameterNumber == 0)
                        .FirstOrDefault();
                if (tempRecord == null) {
                    return new BasicRecord { Value = 0, Units = "" };
                }
                var data = Store.Grib2Data.getData(tempRecord.getGdsOffset(), tempRecord.getPdsOffset());
                // Example: 293 K gives 20 °C.
                var value = data[index] - 273f; // Kelvin to celsius
                return new BasicRecord { Value = value, Units = "°C" };
            }
        }

        /// <summary>
        /// Starts from zero height and direction, so a missing height or direction record leaves
        /// that field at 0.
        /// </summary>
        public SwellRecord GetSwellRecord(int timestamp, int index) {
            lock (lockObject) {
                var swellRecord = new SwellRecord { Height = 0, Direction = 0 };

                var (heightRecord, directionRecord) = GetWorldSwellDataRecords(timestamp);
                if (heightRecord != null) {
                    var data = SwellStore.Grib2Data.getData(heightRecord.getGdsOffset(), heightRecord.getPdsOffset());
                    // Swaps the two halves of every 1440-column row in place so that cells follow
                    // the numbering of GetDataRowColQuarterDegree, where column 0 is longitude
                    // -180; index comes from that numbering, so the swap has to happen before the
                    // lookup.
                    data = ShiftDataColumns(data, DATA_COLS_QUARTER_DEGREE, Enumerable.Range(0, DATA_COLS_QUARTER_DEGREE / 2).ToArray(), DATA_COLS_QUARTER_DEGREE / 2);
                    // The value -9999 is reported as 0 instead of being passed through.
                    swellRecord.Height = data[index] == -9999f ? 0 : data[index];
                }
                if (directionRecord != null) {
                    var data = SwellStore.Grib2Data.getData(directionRecord.getGdsOffset(), directionRecord.getPdsOffset());
                    data = ShiftDataColumns(data, DATA_COLS_QUARTER_DEGREE, Enumerable.Range(0, DATA_COLS_QUARTER_DEGREE / 2).ToArray(), DATA_COLS_QUARTER_DEGREE / 2);
                    swellRecord.Direction = data[index] == -9999f ? 0 : data[index];
                }
                return swellRecord;
            }

        }

        /// <summary>
        /// When the swell store has no input, it returns (null, null) without taking the lock;
        /// otherwise height is parameter 3 and direction is parameter 10 in category 0, taking the
        /// first match of each.
        /// </summary>
        public (Grib2Record heightRecord, Grib2Record directionRecord) GetWorldSwellDataRecords(int timestamp) {
            if (SwellStore.Grib2Input != null) {
                lock (lockObject) {
                    var heightRecord = SwellStore.Grib2Input.Records.Cast<Grib2Record>()
                        .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterCategory == 0 && record.PDS.ParameterNumber == 3)
                        .FirstOrDefault();
                    var directionRecord = SwellStore.Grib2Input.Records.Cast<Grib2Record>()
                        .Where(record => record.PDS.ForecastTime == timestamp && record.PDS.ParameterCategory == 0 && record.PDS.ParameterNumber == 10)
                        .FirstOrDefault();
                    return (heightRecord, directionRecord);
                }
            }
            return (null, null);
        }

        /// <summary>
        /// Clears both caches first, then adds one entry per timestamp of each store; each writer
        /// reports its own exception and returns, so a time step that throws simply has no entry.
        /// </summary>
        public static void CreateJsonCache() {
            WindAnimationDataDictionary.Clear();
            SwellAnimationDataDictionary.Clear();
            foreach (var dateTime in Singleton.Store.Timestamps.Keys) {
                WriteWindAnimationJson(dateTime);
            }
            foreach (var dateTime in Singleton.SwellStore.Timestamps.Keys) {
                WriteSwellAnimationJson(dateTime);
            }
        }

        /// <summary>
        /// Looks up the GRIB time for the DateTime and turns the U and V records into
        /// GribJsonRecord objects. It stores them in U, V order together with the time, serializes
        /// the result to JSON and keeps the compressed string under the GRIB time. Any exception
        /// goes to ExceptionHandler, and nothing is stored for that time.
        /// </summary>
        static void WriteWindAnimationJson(DateTime dateTime) {
            try {
                var path = Path.Combine(WorkingFolder);
                var gribTimestamp = Singleton.Store.Timestamps[dateTime];
                var (uRecord, vRecord) = Singleton.GetWorldWindDataRecords(gribTimestamp);
                var uRecordData = GribJsonRecord.CreateFromGrib(uRecord, Singleton.Store.Grib2Data);
                var vRecordData = GribJsonRecord.CreateFromGrib(vRecord, Singleton.Store.Grib2Data);

                // DateTime.ToString() without a format uses the current culture, not
                // DateTimeFormat.
                var timestampedData = new WeatherAnimationData {
                    Timestamp = dateTime.ToString(),
                    Data = new GribJsonRecord[] { uRecordData, vRecordData }
                };
                var json = JsonConvert.SerializeObject(timestampedData);
                WindAnimationDataDictionary[gribTimestamp] = Zip.ZipString(json);
            } catch (Exception ex) {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Builds the same two-record layout as the wind cache, but from SwellStore's height and
        /// direction grids, under a header filled in here.
        /// </summary>
        static void WriteSwellAnimationJson(DateTime dateTime) {
            try {
                var path = Path.Combine(WorkingFolder);
                var gribTimestamp = Singleton.SwellStore.Timestamps[dateTime];
                var (heightRecord, directionRecord) = Singleton.GetWorldSwellDataRecords(gribTimestamp);

                var dataCols = WorldWeather.DATA_COLS_QUARTER_DEGREE;
                var dataRows = WorldWeather.DATA_ROWS_QUARTER_DEGREE;

                // Dx, Dy, Nx and Ny come from the height record's grid, while Lo1 and La1 are
                // fixed at 0 and 85; both output records share this one header object.
                var heightData = new GribJsonRecordHeader {
                    Dx = heightRecord.GDS.Dx,
                    Dy = heightRecord.GDS.Dy,
                    Nx = heightRecord.GDS.Nx,
                    Ny = heightRecord.GDS.Ny,
                    Lo1 = 0,
                    La1 = 85,
                };

                var uRecordData = new GribJsonRecord { header = heightData };
                if (heightRecord != null) {
                    var data = Singleton.SwellStore.Grib2Data.getData(heightRecord.getGdsOffset(), heightRecord.getPdsOffset());
                    if (data != null) {
                        // Columns are swapped as in GetSwellRecord, then rows are reversed, so the
                        // first output row is the last decoded row.
                        data = ShiftDataColumns(data, dataCols, Enumerable.Range(0, dataCols / 2).ToArray(), dataCols / 2);
                        data = ReverseDataRows(data, dataRows, dataCols);
                        uRecordData.data = data.ToArray();
                    }
                }

                // The direction grid goes in the second slot, where the wind cache puts V; if its
                // record or data is missing, this record keeps its data unset.
                var vRecordData = new GribJsonRecord { header = heightData };
                if (directionRecord != null) {
                    var data = Singleton.SwellStore.Grib2Data.getData(directionRecord.getGdsOffset(), directionRecord.getPdsOffset());
                    if (data != null) {
                        data = ShiftDataColumns(data, dataCols, Enumerable.Range(0, dataCols / 2).ToArray(), dataCols / 2);
                        data = ReverseDataRows(data, dataRows, dataCols);
                        vRecordData.data = data.ToArray();
                    }
                }

                var timestampedData = new WeatherAnimationData {
                    Timestamp = dateTime.ToString(),
                    Data = new GribJsonRecord[] { uRecordData, vRecordData }
                };
                var json = JsonConvert.SerializeObject(timestampedData);
                SwellAnimationDataDictionary[gribTimestamp] = Zip.ZipString(json);
            } catch (Exception ex) {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Row-major flat index: lon 10, lat 20 gives row 105 and col 190, so 360 × 105 + 190 =
        /// 37990.
        /// </summary>
        public int GetDataIndexOneDegree(double lon, double lat) {
            var (row, col) = GetDataRowColOneDegree(lon, lat);
            return DATA_COLS * row + col;
        }

        public (int dataRow, int dataCol) GetDataRowColOneDegree(double lon, double lat) {
            // DATA_ROWS / 2 is integer division, giving 85, so latitude -85 maps to row 0;
            // Math.Round defaults to banker's rounding, so an exact .5 goes to the even neighbour.
            var row = (int)Math.Round(lat + DATA_ROWS / 2);
            var col = (int)Math.Round(lon + DATA_COLS / 2);
            return (row, col);
        }

        /// <summary>
        /// Inverts GetDataIndexOneDegree for whole-degree points: 37990 gives row 105 and col 190,
        /// which is lon 10, lat 20. Fractions lost to rounding do not come back.
        /// </summary>
        public (double lon, double lat) GetLonLatFromIndex(int index) {
            var row = index / DATA_COLS;
            var col = index % DATA_COLS;

            var lat = row - DATA_ROWS / 2;
            var lon = (double)(col - DATA_COLS / 2);

            return (lon, lat);
        }

        /// <summary>
        /// Row-major index on the 1440-column grid: lon 10, lat 20 gives 1440 × 420 + 760 = 605560.
        /// </summary>
        private int GetDataIndexQuarterDegree(double lon, double lat) {
            var (row, col) = GetDataRowColQuarterDegree(lon, lat);
            return DATA_COLS_QUARTER_DEGREE * row + col;
        }

        private (int dataRow, int dataCol) GetDataRowColQuarterDegree(double lon, double lat) {
            // Row is (lat + 85) / 0.25, so latitude 20 gives row 420; the column's modulo wraps
            // longitude 180, which would give 1440, back to column 0.
            var row = (int)Math.Round((lat + DATA_ROWS / 2) / 0.25);
            // Each column is a quarter degree; longitude 10 gives (10 + 180) / 0.25 = 760.
            var col = (int)Math.Round((lon + DATA_COLS / 2) / 0.25) % DATA_COLS_QUARTER_DEGREE;
            return (row, col);
        }

        /// <summary>
        /// Copies input row r to the r-th row from the end of a new array, flipping the grid
        /// vertically. The loop runs to rowsCount inclusive but breaks at the first row that would
        /// run past the input. Cells that do not fill a whole row stay 0 at the front of the
        /// result.
        /// </summary>
        public static float[] ReverseDataRows(float[] data, int rowsCount, int columnsCount) {
            var transformed = new float[data.Length];
            for (var row = 0; row <= rowsCount; ++row) {
                var start = row * columnsCount;
                if (start + columnsCount > data.Length) {
                    break;
                }
                Array.Copy(data, start, transformed, transformed.Length - (row + 1) * columnsCount, columnsCount);
            }
            return transformed;
        }

        /// <summary>
        /// Swaps in place and returns the same array: for each listed column, the cell in every row
        /// trades places with the cell shiftDistance further along. With 1440 columns, columns 0 to
        /// 719 and a shift of 720, the two row halves swap, so column 0 trades with column 720.
        /// Each column plus shiftDistance has to stay inside the row, or the swap crosses into the
        /// next row or past the end.
        /// </summary>
        public static float[] ShiftDataColumns(float[] data, int columnsCount, int[] columnIndeces, int shiftDistance) {
            foreach (var columnIndex in columnIndeces) {
                for (var index = columnIndex; index < data.Length; index += columnsCount) {
                    (data[index + shiftDistance], data[index]) = (data[index], data[index + shiftDistance]);
                }
            }
            return data;
        }
    }
}
