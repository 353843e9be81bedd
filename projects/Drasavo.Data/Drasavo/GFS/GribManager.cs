/*
 * Loads a GRIB2 weather file lazily and turns its records into gridded readings, interpolators,
 * and per-point wind and current measurements for a map view. The file is opened on first use
 * through Initialise, which only succeeds once the path is set and the OnGetLatLong callback is
 * hooked. Opening selects the file's first record. Most lookups then pick the record that shares
 * the selected record's forecast time and matches a parameter code. Readings are cached per
 * selection in hash sets that the SelectedForecast setter resets, interpolators are cached per
 * record, and wind and current measurements are cached in public concurrent dictionaries keyed by
 * U record and by time. OnGetPixelPoint and OnGetLatLong must both be set before any readings are
 * requested, or GetReadingsView throws.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Hycom;
using Quamero.SkiaUI.GlobeViewer;
using Tortedex.GribCS;
using Grib2 = Tortedex.GribCS.Grib2;
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using static Quamero.GFS.SkiaUI.CurrentAdorner;

namespace Drasavo.GFS
{
    /// <summary>
    /// Owns the FileStream opened on the GRIB file; setting GribFile, calling Clear or calling
    /// Dispose closes it.
    /// </summary>
    public class GribManager : IDisposable, IGribManager
    {
        /// <summary>
        /// Map between geographic and pixel coordinates for the host view. TryOpenGribFile does not
        /// open the file while OnGetLatLong is null, and both callbacks are copied onto each
        /// interpolator cached by the one-argument GetReadingsInterpolator.
        /// </summary>
        public Func<Vector2, Vector2> OnGetLatLong;
        public Func<Vector2, Vector2> OnGetPixelPoint;

        public Func<List<Vector2>, List<Vector2>> OnGetLatLongList;

        public Func<double> OnGetScale; 

        private bool initialised;
        private string gribFile;
        /// <summary>
        /// Forecast records keyed by parsed valid time and kept in time order. The TimeDic getter
        /// fills it once, and Clear empties it.
        /// </summary>
        private SortedDictionary<DateTime, Grib2.Grib2Record> timeDic = new SortedDictionary<DateTime, Grib2.Grib2Record>();
        private IEnumerable<Grib2.Grib2Record> forecastTimes;
        private Grib2.Grib2Record selectedForecast;
        private HashSet<WeatherReading> windSpeedReadings = new HashSet<WeatherReading>();
        /// <summary>
        /// Reading sets for the selected forecast. An empty set means not yet loaded, so each
        /// Get...Readings call reloads until the set is non-empty.
        /// </summary>
        private HashSet<WeatherReading> rainReadings = new HashSet<WeatherReading>();
        private HashSet<WeatherReading> significantHeightReadings = new HashSet<WeatherReading>();
        private HashSet<WeatherReading> swellDirReadings = new HashSet<WeatherReading>();
        private HashSet<WeatherReading> temperatureReadings = new HashSet<WeatherReading>();

        /// <summary>
        /// Interpolators for the last U and V wind records passed to InitialiseWindRecords; the
        /// wind measurements read from them through delegates.
        /// </summary>
        private ReadingsInterpolator readingsInterpolatorU;
        private ReadingsInterpolator readingsInterpolatorV;

        /// <summary>
        /// One stream serves both grib2Input, whose Records list is filled by scan, and grib2Data,
        /// which reads record values by offset; Clear drops all three.
        /// </summary>
        private FileStream fs;
        private Grib2.Grib2Input grib2Input;
        private Grib2.Grib2Data grib2Data;
        /// <summary>
        /// Wind measurements per grid point, keyed by the U wind record of a forecast time.
        /// </summary>
        public ConcurrentDictionary<Grib2.Grib2Record, ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord>> WindMeasureMentDic = new ConcurrentDictionary<Grib2.Grib2Record, ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord>>();
        /// <summary>
        /// Current measurements per position, keyed by the valid time parsed from the record passed
        /// to InitialiseCurrentsRecords.
        /// </summary>
        public ConcurrentDictionary<DateTime, ConcurrentDictionary<GeogPosition, CurrentMeasurement>> CurrentMeasurementDic = new ConcurrentDictionary<DateTime, ConcurrentDictionary<GeogPosition, CurrentMeasurement>>();

        /// <summary>
        /// Interpolators built by the one-argument GetReadingsInterpolator, keyed by record. Clear
        /// and a new GribFile leave this cache as it is.
        /// </summary>
        private Dictionary<Grib2.Grib2Record, ReadingsInterpolator> readingsDictionary = new Dictionary<Grib2.Grib2Record, ReadingsInterpolator>();

        public GribManager()
        {
            
        }

        public string GribFile
        {
            get => gribFile;
            // Clearing first closes the previous file and resets the parsed state, so the new path
            // is opened lazily on next use rather than here.
            set
            {
                Clear();
                gribFile = value; 
            }
        }
        public IEnumerable<Grib2.Grib2Record> ForecastTimes
        {
            get
            {
                Initialise();
                // The deferred query covers every record whose parameter number matches the first
                // record's and is re-enumerated each time it is read. It stays null when the file
                // could not be opened.
                if (grib2Input != null && forecastTimes == null)
                    forecastTimes = (from Grib2.Grib2Record record in grib2Input.Records where record.PDS.ParameterNumber == ((Grib2.Grib2Record)grib2Input.Records[0]).PDS.ParameterNumber select record);
                return forecastTimes;
            }
        }

        /// <summary>
        /// Opens the file only while initialised is false; a skipped or failed open leaves it
        /// false, so later calls try again.
        /// </summary>
        private void Initialise()
        {
            if (!initialised)
                TryOpenGribFile();
        }

        public Grib2.Grib2Record SelectedForecast
        {
            get => selectedForecast;
            set
            {
                // A null value is ignored, so once a selection exists it can never be cleared
                // through this setter. A new selection drops the readings loaded for the old one.
                if (value != null && selectedForecast != value)
                {
                    selectedForecast = value;
                    temperatureReadings = new HashSet<WeatherReading>();
                    rainReadings = new HashSet<WeatherReading>();
                    swellDirReadings = new HashSet<WeatherReading>();
                    significantHeightReadings = new HashSet<WeatherReading>();
                }
            }
        }


        /// <summary>
        /// Returns the position of the selected record in the time-ordered TimeDic, or -1 when that
        /// record is not among its values, for instance when it lost its time slot to an earlier
        /// record with the same time. Reading TimeDic may open the file.
        /// </summary>
        public int IndexOfSelectedForecast()
        {
            int i = 0;       
            foreach ( KeyValuePair<DateTime, Grib2.Grib2Record> item in TimeDic)
            {
                if (item.Value == selectedForecast)
                    return i;
                i++;
            }
            return -1;
        }


        public SortedDictionary<DateTime, Grib2.Grib2Record> TimeDic
        {
            get
            {
                // Reading ForecastTimes here may open the file. The map is built only while it is
                // empty, so once filled it is not rebuilt until Clear empties it.
                IEnumerable<Grib2.Grib2Record> list = ForecastTimes;
                if (timeDic.Count == 0 && list != null)
                {
                    foreach (Grib2.Grib2Record record in list)
                    {
                        // Each record's time text is parsed with the current culture. Records
                        // that share a time keep the first one.
                        DateTime dateTime = DateTime.Parse((string)new GribDateTimeConverter().Convert(record, ((object) record).GetType(), null, CultureInfo.CurrentCulture));
                        if (!timeDic.ContainsKey(dateTime))
                            timeDic.Add(dateTime, record); 
                    }
                }
                return timeDic;
            }       
        }

        /// <summary>
        /// A linear scan finds the key with the smallest absolute distance in minutes from time,
        /// seeded with the earliest key; only a strictly smaller distance replaces it, so ties keep
        /// the earlier key. Example: keys 00:00, 06:00 and 12:00 with time 07:00 give the 06:00
        /// record.
        /// </summary>
        public Grib2.Grib2Record GetNearest(DateTime time)
        {
            Grib2.Grib2Record forecast = null;
            DateTime closestTime = TimeDic.Keys.FirstOrDefault(); // a default value to seed the comparison....
            if (TimeDic.ContainsKey(closestTime))
            {
                forecast = TimeDic[closestTime];
                foreach (DateTime key in TimeDic.Keys)
                {
                    TimeSpan timeSpan = closestTime.Subtract(time);
                    if (Math.Abs(key.Subtract(time).TotalMinutes) < Math.Abs(timeSpan.TotalMinutes))
                    {
                        forecast = TimeDic[key];
                        closestTime = key;
                    }
                }
            }
            //Ensure forecast time is within
            TimeSpan returnTime = time.Subtract(closestTime);
            if (returnTime.TotalHours > 12)
                return null;
               
            return forecast;
        }

        /// <summary>
        /// Builds a fresh interpolator for a record on grid definition template 0 and returns null
        /// for any other template. Unlike the one-argument overload, it neither caches the result
        /// nor sets the map callbacks. A call passing only a record resolves to that overload, not
        /// this one. A non-zero inflateX or inflateY replaces the result with the output of
        /// Inflate.
        /// </summary>
        public ReadingsInterpolator GetReadingsInterpolator(Grib2.Grib2Record record, int inflateX = 0, int inflateY = 0)
        {
            ReadingsInterpolator readingsInterpolator = null;
            if (record.GDS.Gdtn == 0)
            {
                double latStart = record.GDS.La1; //BottomLeft
                double lonStart = record.GDS.Lo1;
                float[] data = grib2Data.getData(record.getGdsOffset(), record.getPdsOffset());
                var tempdata = from float v in data where v > -1 select v;
                readingsInterpolator = new ReadingsInterpolator(data, record.GDS.Nx, record.GDS.Ny, record.GDS.Dx, record.GDS.Dy);

                GeogPosition geogPosition = new GeogPosition(latStart, lonStart, true);
                readingsInterpolator.BottomLeftLatitude = (float)geogPosition.Latitude;
                readingsInterpolator.BottomLeftLongitude = (float)geogPosition.Longitude;
                if (inflateX != 0 || inflateY != 0)
                    readingsInterpolator = readingsInterpolator.Inflate(inflateX, inflateY);
            }
            return readingsInterpolator;
        }
        /// <summary>
        /// Resets the open file and the parsed views so the next access reopens from gribFile. The
        /// selected record, UWindRecord, VWindRecord, cached interpolators and the wind and current
        /// dictionaries are kept.
        /// </summary>
        public void Clear()
        {
            // When forecastTimes is null the TimeDic getter is not called, since reading it would
            // try to open the file.
            if(forecastTimes != null)
                TimeDic.Clear();
            grib2Input = null;
            grib2Data = null;
            temperatureReadings.Clear();
            rainReadings.Clear();
            swellDirReadings.Clear();
            significantHeightReadings.Clear();
            forecastTimes = null;
            initialised = false;
            CloseFile();
        }

        /// <summary>
        /// Opens only when the file exists, no stream is open and OnGetLatLong is set; otherwise
        /// nothing happens and initialised stays false. Selecting the first record also resets the
        /// reading sets through the SelectedForecast setter.
        /// </summary>
        private void TryOpenGribFile()
        {
            try
            {
                if (File.Exists(gribFile) && fs == null  && OnGetLatLong!=null)
                {
                    fs = new FileStream(gribFile, FileMode.Open, FileAccess.Read);
                    grib2Input = new Grib2.Grib2Input(fs);
                    grib2Input.scan(false, false);
                    grib2Data = new Grib2.Grib2Data(fs);
                    SelectedForecast = (Grib2.Grib2Record) grib2Input.Records[0];
                    initialised = true;
                }
            }
            catch (Exception e)
            {
                // The failure is handed to ExceptionHandler and not rethrown, so callers see no
                // exception, and initialised stays false unless every step above succeeded.
                new ExceptionHandler(e);    
            }
        }

        /// <summary>
        /// Each Get...Forecast method opens the file if needed and returns the first record that
        /// shares the selected record's forecast time and matches the query's codes. It returns
        /// null when no record matches or the file is not open.
        /// </summary>
        public Grib2.Grib2Record GetRainForecast()
        {
            Initialise();
            Grib2.Grib2Record record = null;
            if (grib2Input != null)
                record = (from Grib2.Grib2Record forecast in grib2Input.Records where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                 forecast.PDS.TypeFirstFixedSurface == 1 &&
                                                                 (forecast.PDS.ParameterNumber == 7 || forecast.PDS.ParameterNumber == 196)
                          select forecast).FirstOrDefault();

            return record;
        }

        public Grib2.Grib2Record GetSwellForecast()
        {
            Initialise();
            Grib2.Grib2Record record = null;
            if (grib2Input != null)
                record = (from Grib2.Grib2Record forecast in grib2Input.Records
                          where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                 forecast.PDS.ParameterCategory == 0 &&
                                                                 forecast.PDS.ParameterNumber == 3
                          select forecast).FirstOrDefault();

            return record;
        }

        public Grib2.Grib2Record GetTemperatureForecast()
        {
            Initialise();
            Grib2.Grib2Record record = null;
            if (grib2Input != null)
                record = (from Grib2.Grib2Record forecast in grib2Input.Records
                          where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                 forecast.PDS.ParameterCategory == 0 &&
                                                                 forecast.PDS.ParameterNumber == 0
                          select forecast).FirstOrDefault();

            return record;
        }

        /// <summary>
        /// Only the parameter number is tested, so the first record at this forecast time with that
        /// number is returned whatever its category or surface; IntiliaseWindRecords narrows the
        /// same search to surface type 103.
        /// </summary>
        public Grib2.Grib2Record GetWindUForecast()
        {
            Initialise();
            Grib2.Grib2Record record = null;
            if (grib2Input != null)
                record = (from Grib2.Grib2Record forecast in grib2Input.Records
                          where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                 forecast.PDS.ParameterNumber == 2
                          select forecast).FirstOrDefault();

            return record;
        }

        public Grib2.Grib2Record GetWindVForecast()
        {
            Initialise();
            Grib2.Grib2Record record = null;
            if (grib2Input != null)
                record = (from Grib2.Grib2Record forecast in grib2Input.Records
                          where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                 forecast.PDS.ParameterNumber == 3
                          select forecast).FirstOrDefault();

            return record;
        }

        
        /// <summary>
        /// Combines U and V components into a speed per grid point and converts metres per second
        /// to knots. Example: u = 3 and v = 4 give 5 m/s, about 9.72 knots. The result has the U
        /// array's length and the V array is read at the same indexes, so both records must share a
        /// grid, and grib2Data must be open.
        /// </summary>
        public float[] GetWindSpeedData(Grib2.Grib2Record uWindForecast, Grib2.Grib2Record vWindForecast)
        {
            float[] u_wind = grib2Data.getData(uWindForecast.getGdsOffset(), uWindForecast.getPdsOffset());
            float[] v_wind = grib2Data.getData(vWindForecast.getGdsOffset(), vWindForecast.getPdsOffset());

            float[] wind_speed = new float[u_wind.Length];
   
            for (int i = 0; i < u_wind.Length; i++)
            {
                double speedMS = Math.Sqrt(u_wind[i] * u_wind[i] + v_wind[i] * v_wind[i]);
                double speedKn = speedMS * 1.94384449;
                wind_speed[i] = (float)speedKn;
            }
            return wind_speed;
        }

        /// <summary>
        /// Does nothing once fs is null, so Clear and Dispose can both call it.
        /// </summary>
        private void CloseFile()
        {
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
        }

        /// <summary>
        /// A new fixed array of contour levels is built on each call, so a caller changing it does
        /// not affect later calls.
        /// </summary>
        public double[] GetContours()
        {
            return new double[] { 96000, 96400, 96800, 97200, 97600, 98000, 98400, 98800, 99600, 100000, 100400, 100800, 101200, 101600, 102000, 102400, 102800, 103200, 103600, 104000, 104400, 104800 };
        }

        /// <summary>
        /// Loads two sets for the selected forecast time, both in category 0: parameter 3 into
        /// significantHeightReadings and parameter 7 into swellDirReadings. A missing record or a
        /// null interpolator leaves the previous set in place.
        /// </summary>
        private void LoadSwellData()
        {
            if (grib2Input != null)
            {
                Grib2.Grib2Record record = (from Grib2.Grib2Record forecast in grib2Input.Records
                                            where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                                   forecast.PDS.ParameterCategory == 0 &&
                                                                                   forecast.PDS.ParameterNumber == 3
                                            select forecast).FirstOrDefault();

                if (record != null)
                {
                    ReadingsInterpolator readingsInterpolator = GetReadingsInterpolator(record);
                    if (readingsInterpolator != null)
                    {
                        significantHeightReadings = GetWetherReadings(readingsInterpolator);
                    }
                }

                record = (from Grib2.Grib2Record forecast in grib2Input.Records
                          where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                 forecast.PDS.ParameterCategory == 0 &&
                                                                 forecast.PDS.ParameterNumber == 7
                          select forecast).FirstOrDefault();

                if (record != null)
                {
                    ReadingsInterpolator readingsInterpolator = GetReadingsInterpolator(record);
                    if (readingsInterpolator != null)
                    {
                        swellDirReadings = GetWetherReadings(readingsInterpolator);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as LoadSwellData for the single record found by GetRainForecast;
        /// LoadTemperatureData does the same with GetTemperatureForecast.
        /// </summary>
        private void LoadRainData()
        {
            if (grib2Input != null)
            {
                Grib2.Grib2Record record = GetRainForecast();

                if (record != null)
                {
                    ReadingsInterpolator readingsInterpolator = GetReadingsInterpolator(record);
                    if (readingsInterpolator != null)
                    {
                        rainReadings = GetWetherReadings(readingsInterpolator);
                    }
                }
            }
        }

        private void LoadTemperatureData()
        {
            if (grib2Input != null)
            {
                Grib2.Grib2Record record = GetTemperatureForecast();

                if (record != null)
                {
                    ReadingsInterpolator readingsInterpolator = GetReadingsInterpolator(record);
                    if (readingsInterpolator != null)
                    {
                        temperatureReadings = GetWetherReadings(readingsInterpolator);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one WindMeasurementGribRecord per cell of the U grid and returns the U record's
        /// parsed time. The dictionary is stored before it is filled, so an exception part-way
        /// leaves a partly filled set under the U record, with the exception passed to
        /// ExceptionHandler.
        /// </summary>
        private DateTime InitialiseWindRecords(Grib2.Grib2Record uWindRecord, Grib2.Grib2Record vWindRecord)
        {
            // Parsed the same way as in TimeDic, so the value matches its keys.
            DateTime time = DateTime.Parse((string)new GribDateTimeConverter().Convert(uWindRecord, ((object)uWindRecord).GetType(), null, CultureInfo.CurrentCulture));

            int offSetSeconds = 0;
            Random r = new Random();
            if (uWindRecord != null && vWindRecord != null)
            {
                try
                {
                    readingsInterpolatorU = GetReadingsInterpolator(uWindRecord);
                    readingsInterpolatorV = GetReadingsInterpolator(vWindRecord);
                    // Stored under the U record, where GetWindMeasureMentDic looks it up.
                    ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord> windMeasureMents = new ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord>();
                    WindMeasureMentDic[uWindRecord] = windMeasureMents;
                    // The loop bounds come from the U grid, and the V interpolator is read at the
                    // same indexes.
                    for (int i = 0; i < readingsInterpolatorU.Nx; i++)
                    {
                        for (int j = 0; j < readingsInterpolatorU.Ny; j++)
                        {
                            GeogPosition geogPosition = readingsInterpolatorU.LookUpGeogPosition(i, j);
                            // Each point gets its own random offset from 0 up to, but not
                            // including, MaxAge.
                            offSetSeconds = r.Next(0, WindMeasurementGribRecord.MaxAge);
                            WindMeasurementGribRecord windMeasurementGR = new WindMeasurementGribRecord(i, j, geogPosition, offSetSeconds);
                            windMeasurementGR.GetUWind = readingsInterpolatorU.GetReadingValue;
                            windMeasurementGR.GetVWind = readingsInterpolatorV.GetReadingValue;
                            windMeasurementGR.GetReadings(i, j);
                            // TryAdd keeps the first measurement when two cells map to the same
                            // GeogPosition.
                            windMeasureMents.TryAdd(geogPosition, windMeasurementGR);
                        }
                    }
                }
                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }
            }
            return time;
        }

        /// <summary>
        /// Finds the U (parameter 2) and V (parameter 3) records at the selected forecast time with
        /// first fixed surface type 103 and builds their measurements. It does not call Initialise,
        /// so the file must already be open.
        /// </summary>
        private void IntiliaseWindRecords()
        {
            if (grib2Input != null)
            {
                IEnumerable<Grib2.Grib2Record> records = from Grib2.Grib2Record forecast in grib2Input.Records
                                                         where forecast.PDS.ForecastTime == selectedForecast.PDS.ForecastTime &&
                                                                                                forecast.PDS.TypeFirstFixedSurface == 103
                                                         select forecast;
                if (records.Any())
                {
                    UWindRecord = (from Grib2.Grib2Record record in records where record.PDS.ParameterNumber == 2 select record).FirstOrDefault();
                    VWindRecord = (from Grib2.Grib2Record record in records where record.PDS.ParameterNumber == 3 select record).FirstOrDefault();
                    InitialiseWindRecords(UWindRecord, VWindRecord);
                }
            }
        }

        /// <summary>
        /// Set by IntiliaseWindRecords. Pass UWindRecord to GetWindMeasureMentDic to reach the
        /// measurements built for it.
        /// </summary>
        public Grib2.Grib2Record UWindRecord { get; private set; }
        public Grib2.Grib2Record VWindRecord { get; private set; }
        /// <summary>
        /// Runs the same search keyed on the given record's forecast time. It returns UWindRecord,
        /// which keeps its previous value when the file is not open or no record has surface type
        /// 103 at that time.
        /// </summary>
        public Grib2.Grib2Record IntiliaseWindRecords(Grib2.Grib2Record grib2Record)
        {
            if (grib2Input != null)
            {
                IEnumerable<Grib2.Grib2Record> records = from Grib2.Grib2Record forecast in grib2Input.Records
                                                         where forecast.PDS.ForecastTime == grib2Record.PDS.ForecastTime &&
                                                                                                forecast.PDS.TypeFirstFixedSurface == 103
                                                         select forecast;
                if (records.Count() > 0)
                {
                    UWindRecord = (from Grib2.Grib2Record record in records where record.PDS.ParameterNumber == 2 select record).FirstOrDefault();
                    VWindRecord = (from Grib2.Grib2Record record in records where record.PDS.ParameterNumber == 3 select record).FirstOrDefault();
                    InitialiseWindRecords(UWindRecord, VWindRecord);
                }
            }
            return UWindRecord;
        }

        /// <summary>
        /// Converts the interpolator's geographic extent to a pixel rectangle through the map
        /// callbacks and asks the interpolator for readings inside it.
        /// </summary>
        public HashSet<WeatherReading> GetWetherReadings(ReadingsInterpolator readingsInterpolator, bool interpolate=true)
        {
   
            SKRect readingsView = GetReadingsView(readingsInterpolator);
            return readingsInterpolator.GetReadings(readingsView, interpolate);
        }

        private SKRect GetReadingsView(ReadingsInterpolator readingsInterpolator)
        {
            // Both callbacks are required; with either missing, every readings request throws.
            if (OnGetPixelPoint!=null && OnGetLatLong!=null)
            {
                // Top-left pairs the top latitude with the left longitude and bottom-right pairs
                // the bottom latitude with the right longitude, so pt1 gives the rectangle's left
                // and top and pt2 its right and bottom.
                GeogPosition topLeft = new GeogPosition(readingsInterpolator.TopRightLatitude, readingsInterpolator.BottomLeftLongitude, true);
                GeogPosition bottomRight = new GeogPosition(readingsInterpolator.BottomLeftLatitude, readingsInterpolator.TopRightLongitude, true);
                Vector2 pt1 = OnGetPixelPoint(topLeft.Point.ToVector2());
                Vector2 pt2 = OnGetPixelPoint(bottomRight.Point.ToVector2());
                return new SKRect(pt1.X, pt1.Y, pt2.X, pt2.Y);
            }
            else
            {
                throw new NotImplementedException("OnGetPixelPoint or OnGetLatLong events not hooked up ");
            }
        }

        /// <summary>
        /// Loads on the first request after each selection. A set that loads empty is reloaded on
        /// every call; rain and temperature below work the same way.
        /// </summary>
        public HashSet<WeatherReading> GetSignificantHeightReadings()
        {
            if (significantHeightReadings.Count() == 0)
            {
                Initialise();
                LoadSwellData();
            }
            return significantHeightReadings;
        }

        public HashSet<WeatherReading> GetRainReadings()
        {
            if (rainReadings.Count() == 0)
            {
                Initialise();
                LoadRainData();
            }
            return rainReadings;
        }

        public HashSet<WeatherReading> GetTemperatureReadings()
        {
            if (temperatureReadings.Count() == 0)
            {
                Initialise();
                LoadTemperatureData();
            }
            return temperatureReadings;
        }

        /// <summary>
        /// Returns the record's parsed time, which is the key for GetCurrentMeasurement. Readings
        /// for a time are built once, and later calls with a record of the same time reuse them.
        /// </summary>
        public DateTime InitialiseCurrentsRecords(Grib2.Grib2Record record)
        {
            
            List<Grib2.Grib2Record> forecasts = ForecastTimes.ToList();            
            DateTime time = DateTime.Parse((string)new GribDateTimeConverter().Convert(record, ((object)record).GetType(), null, CultureInfo.CurrentCulture));
            if (!CurrentMeasurementDic.ContainsKey(time))
            {
                // The record's position in ForecastTimes selects the current readings; a record
                // outside that list gives -1.
                int index = forecasts.IndexOf(record);
                List<HycomReading> readings = TheAdorner.GetReadings(index);
                ConcurrentDictionary < GeogPosition, CurrentMeasurement> readingsDic = new ConcurrentDictionary<GeogPosition, CurrentMeasurement>();
                foreach (HycomReading reading in readings)
                {
                    CurrentMeasurement currentMeasurement = new CurrentMeasurement();
                    currentMeasurement.Postion = reading.GeogPosition;
                    currentMeasurement.Sog = reading.Speed;
                    currentMeasurement.Cog = reading.Direction;
                    // Readings that share a position keep the first.
                    readingsDic.TryAdd(reading.GeogPosition, currentMeasurement);
                }
                CurrentMeasurementDic.TryAdd(time, readingsDic);
            }
            return time;
        }

        /// <summary>
        /// Cached per record: the first call reads the grid values and stores the interpolator with
        /// the map callbacks attached, and later calls return the same instance. Records not on
        /// template 0 return null and are not cached.
        /// </summary>
        public ReadingsInterpolator GetReadingsInterpolator(Grib2.Grib2Record record)
        {
            ReadingsInterpolator readingsInterpolator = null;
            if (record.GDS.Gdtn == 0)
            {
                double latStart = record.GDS.La1; //BottomLeft
                double lonStart = record.GDS.Lo1;
                if(ReadingsDictionary.ContainsKey(record))
                {
                    readingsInterpolator = ReadingsDictionary[record];
                }
                else
                {
                    float[] data = grib2Data.getData(record.getGdsOffset(), record.getPdsOffset());
                    var tempdata = from float v in data where v > -1 select v;
                    readingsInterpolator = new ReadingsInterpolator(data, record.GDS.Nx, record.GDS.Ny, record.GDS.Dx, record.GDS.Dy);

                    GeogPosition geogPosition = new GeogPosition(latStart, lonStart, true);
                    readingsInterpolator.BottomLeftLatitude = (float)geogPosition.Latitude;
                    readingsInterpolator.BottomLeftLongitude = (float)geogPosition.Longitude;
                    readingsInterpolator.OnGetLatLong = OnGetLatLong;
                    readingsInterpolator.OnGetPixelPoint = OnGetPixelPoint;
                    ReadingsDictionary.Add(record, readingsInterpolator);
                }
            }
            return readingsInterpolator;
        }

        /// <summary>
        /// Throws KeyNotFoundException unless wind measurements were built for this U record.
        /// </summary>
        public ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord> GetWindMeasureMentDic(Grib2.Grib2Record grib2Record)
        {
            return WindMeasureMentDic[grib2Record];
        }

        /// <summary>
        /// Throws KeyNotFoundException unless InitialiseCurrentsRecords has produced this time.
        /// </summary>
        public ConcurrentDictionary<GeogPosition, CurrentMeasurement> GetCurrentMeasurement(DateTime dateTime)
        {
            return CurrentMeasurementDic[dateTime];
        }

        private Dictionary<Grib2.Grib2Record, ReadingsInterpolator> ReadingsDictionary { get => readingsDictionary; }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Clear already closes the file, so the second CloseFile finds fs null, and disposedValue
        /// makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                Clear();
                CloseFile();
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
