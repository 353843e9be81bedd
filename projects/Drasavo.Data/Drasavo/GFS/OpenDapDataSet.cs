/*
 * Parses an OpenDAP ASCII grid response line by line into nested dictionaries and three axis
 * lists. LoadFromAsciiFile hands each non-empty line to AcceptLine, which works as a small state
 * machine: a header naming one of the wanted variables sets GridName and pre-builds the time and
 * latitude levels, a time, lat or lon label arms the next numeric line to fill that axis, and
 * lines starting with '[' carry one latitude row of values. GridName, the dimensions and
 * ProcessLine carry over from one line to the next, so lines must arrive in file order with the
 * header before its rows. GetReadings later turns the first pressure time step into
 * PressureReading objects once and caches them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Drasavo.GFS
{
    /// <summary>
    /// This is a class for parsing OpenDapFiles. 
    /// They are essentially 1D three dimensional (grid) arrays with
    /// a structure of time, latitide and longitude with attributes in the 
    /// braces which give the defintion of the type of weather reading and
    /// comma separated lines housing the readings of same.
    /// 
    /// So the hierachy of the class will become
    /// 
    /// Attributes    { "air_t", "air_u"}
    /// {
    ///     Time      { 1,2,3,4,5,6 }
    ///     {
    ///         Lat   {-90,-89 ... 90}
    ///         {
    ///             Long   {0,1,2 ... 360 }
    ///             float value;
    ///         }
    ///     }
    ///}
    /// </summary>
    public class OpenDapDataSet
    {
        // That attributes we need
        public static string csPMSL = "prmslmsl";

        /// <summary>
        /// These names are both the Readings keys written by AcceptLine and the DataSetDic keys the
        /// manager looks up, so they must match the variable name as it appears in the file.
        /// </summary>
        public static string csWindU = "ugrdmwl";

        public static string csWindV = "vgrdmwl";

        /// <summary>
        /// Only a header whose first comma-separated token is in this list starts a grid; headers
        /// for other variables are treated like any other line.
        /// </summary>
        public List<string> AttributesList = new List<string>();

        // Data extraction logic
        private enum ProcessLineType
        {
            GridDef,
            Reading,
            ReadTime,
            ReadLat,
            ReadLong,
            SkipLine
        };

        /// <summary>
        /// Built on the first GetReadings call and returned unchanged afterwards, even if more
        /// lines are loaded later.
        /// </summary>
        private HashSet<IWeatherReading> weatherReadings;

        private int TimeDimension;
        private int LatDimension;
        private int LongDimension;
        private ProcessLineType ProcessLine;

        public string GridName;
        /// <summary>
        /// Nesting is grid name, then time index, then latitude index, then longitude index; the
        /// keys are positions within the downloaded slice, and Latitudes and Longitudes map them to
        /// degrees.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<int, float>>>> Readings
                        = new Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<int, float>>>>();

        /// <summary>
        /// Each axis list is cleared and refilled by its numeric line, so a later axis line of the
        /// same kind replaces the earlier one.
        /// </summary>
        public List<float> Times = new List<float>();
        public List<float> Latitudes = new List<float>();
        public List<float> Longitudes = new List<float>();

        public OpenDapDataSet()
        {
            AttributesList.Add(csPMSL);
            AttributesList.Add(csWindU);
            AttributesList.Add(csWindV);
        }

        /// <summary>
        /// A missing file, including the empty path returned after a failed download, leaves the
        /// object empty without error. An exception on one line is passed to ExceptionHandler and
        /// reading carries on, so a bad row loses only that row.
        /// </summary>
        public void LoadFromAsciiFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    using (var fs = File.OpenRead(fileName))
                    {
                        using (var reader = new StreamReader(fs, Encoding.UTF8, true, 128))
                        {
                            string line;
                            var lineNumber = 0;
                            while ((line = reader.ReadLine()) != null)
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        AcceptLine(line);
                                    }
                                    lineNumber++;
                                }
                                catch (Exception exce)
                                {
                                    new Drasavo.Data.General.ExceptionHandler(exce);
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
        }

        /// <summary>
        /// Reads only csPMSL at time index 0; if that grid is absent or a longitude key is missing
        /// the dictionary lookup throws.
        /// </summary>
        public HashSet<IWeatherReading> GetReadings()
        {
            if (weatherReadings == null)
            {
                weatherReadings = new HashSet<IWeatherReading>();
                var lonCount = Longitudes.Count();
                var latCount = Latitudes.Count();
                var longs = new double[lonCount];
                var lats = new double[latCount];
                var values = new double[lonCount, latCount];
                var timeIndex = 0;

                for (var latIndex = 0; latIndex < latCount; latIndex++)
                {
                    var lat = Latitudes[latIndex];
                    lats[latIndex] = Latitudes[latIndex];
                    for (var longIndex = 0; longIndex < lonCount; longIndex++)
                    {
                        longs[longIndex] = Longitudes[longIndex];
                        var lon = Longitudes[longIndex];

                        var weatherReading = new PressureReading((float)lat, (float)lon);

                        var val = Readings[csPMSL][timeIndex][latIndex][longIndex];
                        weatherReading.Value = val;
                        values[longIndex, latIndex] = val; ;
                        weatherReadings.Add(weatherReading);
                    }
                }
            }

            return weatherReadings;
        }

        /// <summary>
        /// Iterate given a line until we have all of the values in our 
        /// three dimensional array
        /// </summary>
        /// <param name="line"></param>
        private void AcceptLine(string line)
        {
            var tokens = line.Split(",".ToCharArray());
            if (tokens.Length > 1)
            {
                // Requiring both a comma and '[' keeps a line that merely starts with the variable
                // name from being taken as a header.
                if (AttributesList.Contains(tokens[0]) && line.Contains("["))
                {
                    // Found an attribute so remember it
                    GridName = tokens[0];
                    // A second header with the same name makes this Add throw; the per-line catch
                    // reports it and that header is ignored.
                    Readings.Add(GridName, new Dictionary<int, Dictionary<int, Dictionary<int, float>>>());

                    // Next up, Process the gridname
                    AccpetGridDefinition(line);
                    return;
                }
                else if (tokens[0].StartsWith("time"))
                {
                    // The label line only arms the state; the values come on the next numeric
                    // line.
                    ProcessLine = ProcessLineType.ReadTime;
                    return;
                }
                else if (tokens[0].StartsWith("lat"))
                {
                    ProcessLine = ProcessLineType.ReadLat;
                    return;
                }
                else if (tokens[0].StartsWith("lon"))
                {
                    ProcessLine = ProcessLineType.ReadLong;
                    return;
                }
            }

            if (line.StartsWith("["))
            {
                AcceptReadings(line);
                return;
            }

            // Empty entries are dropped here, so a line of only commas leaves no tokens and
            // tokens[0] throws into the per-line catch.
            tokens = line.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Only the first token decides whether the line is numeric; later tokens that fail to
            // parse stay 0 in the array.
            if (float.TryParse(tokens[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out float val))
            {
                var count = tokens.Length;
                var floats = new float[count];
                for (int i = 0; i < count; i++)
                {
                    if (float.TryParse(tokens[i], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out val))
                    {
                        floats[i] = val;
                    }
                }
                // In GridDef, Reading or SkipLine state the parsed numbers are discarded.
                switch (ProcessLine)
                {
                    case ProcessLineType.ReadTime:
                        Times.Clear();
                        Times.AddRange(floats);
                        break;

                    case ProcessLineType.ReadLat:
                        Latitudes.Clear();
                        Latitudes.AddRange(floats);
                        break;

                    case ProcessLineType.ReadLong:
                        Longitudes.Clear();
                        Longitudes.AddRange(floats);
                        break;
                }
            }

            // Resetting after every non-label line means only the first numeric line after a label
            // fills an axis.
            ProcessLine = ProcessLineType.SkipLine;
        }

        private void AccpetGridDefinition(string line)
        {
            ProcessLine = ProcessLineType.GridDef;
            // prmslmsl[1][721][1440]
            var dimensions = line.Replace(String.Format("{0}", GridName), "").Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // A size that fails to parse stays 0, so no levels are pre-built for that dimension.
            Int32.TryParse(dimensions[1], out TimeDimension);
            Int32.TryParse(dimensions[2], out LatDimension);
            Int32.TryParse(dimensions[3], out LongDimension);
            // Pre-building the time and latitude levels lets AcceptReadings add longitude values
            // without existence checks; the longitude level starts empty.
            for (var timeCount = 0; timeCount < TimeDimension; timeCount++)
            {
                var latDic = new Dictionary<int, Dictionary<int, float>>();
                Readings[GridName].Add(timeCount, latDic);
                for (var latCount = 0; latCount < LatDimension; latCount++)
                {
                    latDic.Add(latCount, new Dictionary<int, float>());
                }
            }
        }

        /// <summary>
        /// A row such as "[0][5], v0, v1, ..." stores LongDimension values under time 0 and
        /// latitude 5. An index outside the pre-built range, too few values or a repeated row
        /// throws into the per-line catch; a value that fails to parse simply leaves its longitude
        /// key missing.
        /// </summary>
        private void AcceptReadings(string line)
        {
            ProcessLine = ProcessLineType.Reading;
            var tokens = line.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var indices = tokens[0].Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            Int32.TryParse(indices[0], out var timeIndex);
            Int32.TryParse(indices[1], out var latIndex);
            for (var longCount = 0; longCount < LongDimension; longCount++)
            {
                // Float style accepts exponents, unlike the Number style used for axis lines.
                if (float.TryParse(tokens[longCount + 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value))
                    Readings[GridName][timeIndex][latIndex].Add(longCount, value);
            }
        }
    }
}
