/*
 * Keeps a once-a-day snapshot of a pressure grid and two wind component grids, turned into
 * pressure contour segments and per-point wind readings. Process is meant to be called repeatedly:
 * processState moves from initialising, which downloads or reloads the three grids into
 * DataSetDic, to processing, which rebuilds Contours and WindReadings, and on to ready. When the
 * UTC day of year passes lastRunDay the state falls back to initialising and the grids are
 * refreshed. Both processing steps read DataSetDic and clear and refill their public lists in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.DownLoad;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;

namespace Drasavo.GFS
{
    public class OpenDapManager
    {
        /// <summary>
        /// Keyed by the GridName read from each file and looked up with the OpenDapDataSet name
        /// constants.
        /// </summary>
        public Dictionary<string, OpenDapDataSet> DataSetDic = new Dictionary<string, OpenDapDataSet>();
        public List<List<GPoint>> Contours = new List<List<GPoint>>();
        public List<WindReading> WindReadings = new List<WindReading>();

        private ProcessState processState = ProcessState.initialising;
        /// <summary>
        /// Day of year of the last successful processing; starting at 0 makes the first call load
        /// data.
        /// </summary>
        private int lastRunDay;

        private OpenDapQuery query;
        private string workingFolder;

        public OpenDapManager(string workingFolder)
        {
            this.workingFolder = workingFolder;
            query = new OpenDapQuery(workingFolder);
        }

        /// <summary>
        /// Scheme and host of the OpenDAP service, handed on to the query that downloads the analysis.
        /// </summary>
        public string BaseAddress { get => query.BaseAddress; set => query.BaseAddress = value; }

        public void Process()
        {
            var curTime = System.DateTime.UtcNow;
            var thisDay = curTime.DayOfYear;

            if (processState == ProcessState.ready && lastRunDay < thisDay)
            {
                processState = ProcessState.initialising;
            }

            if (processState == ProcessState.initialising)
            {
                Console.WriteLine("Initialising weather");
                // Hour > 5 means from 06:00 UTC on; earlier in the day the files saved by a
                // previous download are reloaded instead. When lastRunDay is not behind thisDay
                // neither branch runs and the grids already in DataSetDic are processed again.
                if (curTime.Hour > 5 && lastRunDay < thisDay)
                {

                    // Bounds of 0 to 360 and 90 to -90 request the whole globe. A failed download
                    // yields an empty path, the resulting empty dataset is dropped by
                    // AddToDicionary, and any earlier grid of that name stays in use.
                    var localFile = query.GetFile(OpenDapDataSet.csPMSL, 0, 360, 90, -90);
                    var dataSet = new OpenDapDataSet();
                    dataSet.LoadFromAsciiFile(localFile);
                    AddToDicionary(dataSet);

                    localFile = query.GetFile(OpenDapDataSet.csWindU, 0, 360, 90, -90);
                    dataSet = new OpenDapDataSet();
                    dataSet.LoadFromAsciiFile(localFile);
                    AddToDicionary(dataSet);

                    localFile = query.GetFile(OpenDapDataSet.csWindV, 0, 360, 90, -90);
                    dataSet = new OpenDapDataSet();
                    dataSet.LoadFromAsciiFile(localFile);
                    AddToDicionary(dataSet);
                }
                else if (lastRunDay < thisDay)
                {
                    // Same names GetFile writes under the Weather folder, so these are the files
                    // from the most recent successful download.
                    var localFile = String.Format("{0}\\Weather\\Current_{1}.ascii", workingFolder, OpenDapDataSet.csPMSL);
                    var dataSet = new OpenDapDataSet();
                    dataSet.LoadFromAsciiFile(localFile);
                    AddToDicionary(dataSet);

                    localFile = String.Format("{0}\\Weather\\Current_{1}.ascii", workingFolder, OpenDapDataSet.csWindU);
                    dataSet = new OpenDapDataSet();
                    dataSet.LoadFromAsciiFile(localFile);
                    AddToDicionary(dataSet);

                    localFile = String.Format("{0}\\Weather\\Current_{1}.ascii", workingFolder, OpenDapDataSet.csWindV);
                    dataSet = new OpenDapDataSet();
                    dataSet.LoadFromAsciiFile(localFile);
                    AddToDicionary(dataSet);
                }
                // State moves on even if nothing was loaded; ProcessWeather decides whether the
                // result is usable.
                processState = ProcessState.processing;
            }
            ProcessWeather(thisDay);

            if (processState == ProcessState.ready)
            {
                System.Console.WriteLine("Ready for weather queries!");
            }
        }

        private void AddToDicionary(OpenDapDataSet ods)
        {
            // A dataset with no grid header, such as one from a missing file, has no Readings and
            // is ignored.
            if (ods.Readings.Count > 0)
            {
                // A dataset with the same grid name already present is replaced.
                DataSetDic[ods.GridName] = ods;
            }
        }

        private void ProcessWeather(int thisDay)
        {
            if (processState == ProcessState.processing)
            {
                Console.WriteLine("Process weather data");
                // Contour the pressures

                ProcessPressureContours();
                ProcessWind();

                // Both outputs must be non-empty to reach ready; otherwise the next Process call
                // starts over from initialising and loads again.
                if (Contours.Count > 0 && WindReadings.Count > 0)
                {
                    processState = ProcessState.ready;
                    lastRunDay = thisDay;
                }
                else
                {
                    processState = ProcessState.initialising;
                }
            }
        }

        /// <summary>
        /// Copies the first time step into values[longitude, latitude] and contours it with
        /// longitudes as x and latitudes as y. Any exception, such as a missing longitude key, is
        /// reported and leaves Contours cleared or partly filled.
        /// </summary>
        private void ProcessPressureContours()
        {
            try
            {
                if (DataSetDic.ContainsKey(OpenDapDataSet.csPMSL))
                {
                    var dataSet = DataSetDic[OpenDapDataSet.csPMSL];

                    Contours.Clear();
                    var weatherReadings = new HashSet<IWeatherReading>();
                    var lonCount = dataSet.Longitudes.Count();
                    var latCount = dataSet.Latitudes.Count();
                    var longs = new double[lonCount];
                    var lats = new double[latCount];
                    var values = new double[lonCount, latCount];
                    var contourValues = new double[] { 96000, 96400, 96800, 97200, 97600, 98000, 98400, 98800, 99600, 100000, 100400, 100800, 101200, 101600, 102000, 102400, 102800, 103200, 103600, 104000, 104400, 104800 };
                    var timeIndex = 0;

                    for (var latIndex = 0; latIndex < latCount; latIndex++)
                    {
                        var lat = dataSet.Latitudes[latIndex];
                        lats[latIndex] = dataSet.Latitudes[latIndex];
                        for (var longIndex = 0; longIndex < lonCount; longIndex++)
                        {
                            longs[longIndex] = dataSet.Longitudes[longIndex];
                            var lon = dataSet.Longitudes[longIndex];

                            var weatherReading = new PressureReading((float)lat, (float)lon);

                            var val = dataSet.Readings[dataSet.GridName][timeIndex][latIndex][longIndex];
                            weatherReading.Value = val;
                            values[longIndex, latIndex] = val; ;
                            weatherReadings.Add(weatherReading);
                        }
                    }
                    // CreatePressureContour is called back with the two ends of each segment and
                    // its level.
                    Conrec.Contour(values, longs, lats, contourValues, CreatePressureContour);
                }
            }
            catch (Exception exce)
            {
                new Drasavo.Data.General.ExceptionHandler(exce);
            }
        }

        private void ProcessWind()
        {
            try
            {
                if (DataSetDic.ContainsKey(OpenDapDataSet.csWindU) && DataSetDic.ContainsKey(OpenDapDataSet.csWindV))
                {
                    var windSpeedSet = DataSetDic[OpenDapDataSet.csWindU];
                    var windDirectionSet = DataSetDic[OpenDapDataSet.csWindV];

                    // This compares how many grids each set holds, not their sizes; the U set's
                    // axes index both grids, so both must share the same shape.
                    if (windSpeedSet.Readings.Count == windDirectionSet.Readings.Count)
                    {
                        WindReadings.Clear();
                        var lonCount = windSpeedSet.Longitudes.Count();
                        var latCount = windSpeedSet.Latitudes.Count();
                        var timeIndex = 0;

                        for (var latIndex = 0; latIndex < latCount; latIndex++)
                        {
                            var lat = windSpeedSet.Latitudes[latIndex];
                            for (var longIndex = 0; longIndex < lonCount; longIndex++)
                            {
                                var lon = windSpeedSet.Longitudes[longIndex];
                                var windReading = new WindReading((float)lat, (float)lon);
                                double u = windSpeedSet.Readings[windSpeedSet.GridName][timeIndex][latIndex][longIndex];
                                double v = windDirectionSet.Readings[windDirectionSet.GridName][timeIndex][latIndex][longIndex];
                                // Adding 180 to atan2(u, v) in degrees gives the direction the
                                // wind comes from, in 0 to 360; u = 5, v = 0 gives 90 + 180 = 270.
                                windReading.Direction = (57.29578 * System.Math.Atan2(u, v)) + 180;
                                // 1.94384449 converts m/s to knots; u = 3, v = 4 gives 5 m/s,
                                // about 9.72 knots.
                                windReading.Speed = System.Math.Sqrt(u * u + v * v) * 1.94384449;
                                WindReadings.Add(windReading);
                            }
                        }
                    }
                }
            }
            catch (Exception exce)
            {
                new Drasavo.Data.General.ExceptionHandler(exce);
            }
        }

        /// <summary>
        /// x and y arrive as longitude and latitude, so they are swapped into GeogPosition's
        /// latitude-first order; each call stores one two-point segment.
        /// </summary>
        private void CreatePressureContour(double x1, double y1, double x2, double y2, double z)
        {
            var pointList = new List<GPoint>();
            var point1 = new GeogPosition(y1, x1, true);
            var point2 = new GeogPosition(y2, x2, true);
            pointList.Add(point1.Point);
            pointList.Add(point2.Point);

            Contours.Add(pointList);
        }
    }
}
