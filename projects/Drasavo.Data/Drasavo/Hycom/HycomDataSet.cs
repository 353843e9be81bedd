/*
 * Parses the text grid fetched by HycomDownload into nested dictionaries and turns the water_u and
 * water_v grids into current readings. LoadFromAsciiFile feeds each line to AcceptLine, a small
 * state machine: a grid header creates that variable's dictionaries and sets GridName, a
 * coordinate header sets ProcessLine so the next numeric line fills Times, Depths, Latitudes or
 * Longitudes, and a line starting with "[" adds one latitude row of values to the current grid.
 * GetReadings then reads depth index 0 of both grids at one time index. SaveToDisk and
 * LoadFromDisk use a .jcf file beside FileName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drasavo;

namespace Drasavo.Hycom
{
    public class HycomDataSet
    {
        #region Properties

        /// <summary>
        /// Indexed as Readings[variable][time][depth][latitude][longitude], all by grid position
        /// rather than coordinate value; the Latitudes and Longitudes lists turn a position into
        /// degrees.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<int, float>>>>> Readings = new Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<int, float>>>>>();
        public List<float> Depths = new List<float>();
        public List<float> Times = new List<float>();
        public List<float> Latitudes = new List<float>();
        public List<float> Longitudes = new List<float>();
        /// <summary>
        /// Name taken from the latest grid header; AcceptReadings writes value rows into this grid,
        /// so rows must follow their own header.
        /// </summary>
        public string GridName;

        #endregion

        #region Fields

        /// <summary>
        /// Sizes from the latest grid header; LongDimension sets how many values AcceptReadings
        /// takes from each row.
        /// </summary>
        private int TimeDimension;
        private int DepthDimension;
        private int LatDimension;
        private int LongDimension;

        /// <summary>
        /// Records what the previous header announced; AcceptLine resets it to SkipLine after each
        /// numeric line, so only the line right after a coordinate header fills a list.
        /// </summary>
        private ProcessLineType ProcessLine;

        #endregion

        enum ProcessLineType
        {
            GridDef,
            Reading,
            ReadTime,
            ReadDepth,
            ReadLat,
            ReadLong,
            SkipLine
        }

        /// <summary>
        /// A failing line goes to ExceptionHandler and reading continues with the next line, so one
        /// bad line leaves the rest loaded. A second load adds to the same dictionaries, and a
        /// repeated grid name throws from Readings.Add for that header.
        /// </summary>
        public void LoadFromAsciiFile(string fileName)
        {
            try
            {
                using (var file = System.IO.File.OpenRead(fileName))
                using (var sr = new System.IO.StreamReader(file, System.Text.Encoding.UTF8, true, 128))
                {
                    string line;
                    int lineCount = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        try { AcceptLine(line); lineCount++; }
                        catch (Exception ex) { new Drasavo.Data.General.ExceptionHandler(ex); }
                    }
                }
            }
            catch (Exception ex) { new Drasavo.Data.General.ExceptionHandler(ex); }
        }

        /// <summary>
        /// Needs both water_u and water_v loaded, or the lookup throws KeyNotFoundException. Each
        /// latitude and longitude index pair gives at most one reading, and points whose direction
        /// or speed is NaN are left out.
        /// </summary>
        public List<HycomReading> GetReadings(int timeIndex)
        {
            List<HycomReading> readings = new List<HycomReading>();

            for (int i = 0; i < Latitudes.Count; i++)
                for (int j = 0; j < Longitudes.Count; j++)
                {
                    var lat = Latitudes[i];
                    var lon = Longitudes[j];

                    // Passes when either grid has more than timeIndex time entries.
                    if (Readings["water_u"].Count > timeIndex || Readings["water_v"].Count > timeIndex)
                    {
                        // A longitude whose value failed to parse has no key in its row, so this
                        // lookup throws KeyNotFoundException out of GetReadings.
                        float u = Readings["water_u"][timeIndex][0][i][j];
                        float v = Readings["water_v"][timeIndex][0][i][j];

                        // 57.29578 is degrees per radian. Atan2(u, v) measures from the v axis
                        // toward the u axis: u 1, v 0 gives 90; u −1, v 0 gives −90, which the
                        // step below turns into 270.
                        double dir = 57.29578 * Math.Atan2(u, v);
                        if (!double.IsNaN(dir))
                        {
                            // For example u 0.3 and v 0.4 give 0.5 m/s, about 0.97 knots after the
                            // next line.
                            double mag = Math.Sqrt(u * u + v * v);
                            mag *= 1.94384449; // units in m/s converted to knots;
                            if (!double.IsNaN(mag))
                            {
                                // Maps the negative half, −180 to 0, onto 180 to 360 so directions
                                // run from 0 to 360.
                                if (dir < 0)
                                    dir = 360 + dir;
                                if (dir > 360)
                                    dir -= 360;


                                HycomReading reading = new HycomReading(lat, lon);

                                reading.Direction = dir;
                                reading.Speed = mag;

                                readings.Add(reading);
                            }
                        }
                    }
                }

            return readings;
        }


        #region File Saving and Loading

        public string FileName { get; set; }

        /// <summary>
        /// Writes to FileName with its extension changed to jcf: FileName itself, the variable
        /// count, then each variable's name and time count, each time's key and depth count, each
        /// depth's key and latitude count, each latitude's key and value count, then the float
        /// values. Longitude keys and the coordinate lists are not written.
        /// </summary>
        public void SaveToDisk()
        {
            using (var fsIn = new System.IO.FileStream(System.IO.Path.ChangeExtension(FileName, "jcf"), System.IO.FileMode.OpenOrCreate))
            using (var br = new System.IO.BinaryWriter(fsIn))
            {
                br.Write(FileName);
                br.Write(Readings.Count);
                foreach (string key in Readings.Keys)
                {
                    br.Write(key);
                    br.Write(Readings[key].Count);

                    foreach (int i in Readings[key].Keys)
                    {
                        br.Write(i);
                        br.Write(Readings[key][i].Count);

                        foreach (int j in Readings[key][i].Keys)
                        {
                            br.Write(j);
                            br.Write(Readings[key][i][j].Count);

                            foreach (int k in Readings[key][i][j].Keys)
                            {
                                br.Write(k);
                                br.Write(Readings[key][i][j][k].Count);

                                foreach (int l in Readings[key][i][j][k].Keys)
                                {
                                    br.Write(Readings[key][i][j][k][l]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// FileName must be set first; the .jcf beside it is opened with FileMode.Open, so a
        /// missing file throws FileNotFoundException. Fields are read in the order SaveToDisk
        /// writes them, and FileName is replaced by the stored name.
        /// </summary>
        public void LoadFromDisk()
        {
            var outFileName = System.IO.Path.ChangeExtension(this.FileName, "jcf");

            using (var fsOut = new System.IO.FileStream(outFileName, System.IO.FileMode.Open))
            using (var br = new System.IO.BinaryReader(fsOut))
            {
                FileName = br.ReadString();
                int readingDictionaries = br.ReadInt32();

                for (int readingDictionary = 0; readingDictionary < readingDictionaries; readingDictionary++)
                {
                    br.ReadString();
                    int times = br.ReadInt32();

                    for (int t = 0; t < times; t++)
                    {
                        br.ReadInt32();
                        int depths = br.ReadInt32();

                        for (int d = 0; d < depths; d++)
                        {
                            br.ReadInt32();
                            int lats = br.ReadInt32();

                            for (int lat = 0; lat < lats; lat++)
                            {
                                br.ReadInt32();
                                int longs = br.ReadInt32();

                                for (int lon = 0; lon < longs; lon++)
                                {
                                    float val = br.ReadSingle();
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Read Lines

        void AcceptLine(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                this.ProcessLine = ProcessLineType.SkipLine;
                return;
            }

            // A grid header such as "water_u.water_u[17][1][81][181]" splits into "water_u" and a
            // second token starting with it; a coordinate header such as "water_u.lat[81]" has a
            // second token starting with lat.
            var toks = line.Split(".".ToCharArray());

            if (toks.Length > 1)
            {
                if (toks[1].StartsWith(toks[0]) && line.Contains("["))
                {
                    GridName = toks[0];

                    Readings.Add(GridName, new Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<int, float>>>>());

                    AccpetGridDefinition(line);

                    return;
                }

                if (toks[1].StartsWith("time")) { this.ProcessLine = ProcessLineType.ReadTime; return; }
                if (toks[1].StartsWith("depth")) { this.ProcessLine = ProcessLineType.ReadDepth; return; }
                if (toks[1].StartsWith("lat")) { this.ProcessLine = ProcessLineType.ReadLat; return; }
                if (toks[1].StartsWith("lon")) { this.ProcessLine = ProcessLineType.ReadLong; return; }
            }

            // Value rows contain decimal points too and so pass the checks above, but their second
            // token is numeric and matches no header test, so they arrive here.
            if (line.StartsWith("["))
            {
                AcceptReadings(line);
                return;
            }

            // A coordinate list is ignored unless its first token parses; a later token that fails
            // to parse stays 0. NumberStyles.Number rejects exponent notation, unlike the parse in
            // AcceptReadings.
            toks = line.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            var result = 0f;
            if (System.Single.TryParse(toks[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                var len = toks.Length;
                var floats = new float[len];

                for (var i = 0; i < len; i++)
                    if (System.Single.TryParse(toks[i], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out result))
                        floats[i] = result;

                // A numeric line while ProcessLine is GridDef, Reading or SkipLine matches no case
                // and is dropped.
                switch (ProcessLine)
                {
                    case ProcessLineType.ReadTime:
                        Times.Clear();
                        Times.AddRange(floats);
                        break;
                    case ProcessLineType.ReadDepth:
                        Depths.Clear();
                        Depths.AddRange(floats);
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

            this.ProcessLine = ProcessLineType.SkipLine;
        }

        /// <summary>
        /// Strips the "name.name" prefix and reads the bracketed sizes in time, depth, latitude,
        /// longitude order; a size that fails to parse becomes 0. For
        /// "water_u.water_u[17][1][81][181]" it builds 17 × 1 × 81 empty latitude rows for
        /// AcceptReadings to fill. Fewer than four bracket tokens throws IndexOutOfRangeException,
        /// which LoadFromAsciiFile catches for that line.
        /// </summary>
        void AccpetGridDefinition(string line)
        {
            ProcessLine = ProcessLineType.GridDef;

            var toks = line.Replace(string.Format("{0}.{0}", this.GridName), "").Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            int.TryParse(toks[0], out TimeDimension);
            int.TryParse(toks[1], out DepthDimension);
            int.TryParse(toks[2], out LatDimension);
            int.TryParse(toks[3], out LongDimension);

            for (int t = 0; t < TimeDimension; t++)
            {
                Readings[GridName].Add(t, new Dictionary<int, Dictionary<int, Dictionary<int, float>>>());
                for (int dim = 0; dim < DepthDimension; dim++)
                {
                    Readings[GridName][t].Add(dim, new Dictionary<int, Dictionary<int, float>>());
                    for (int lat = 0; lat < LatDimension; lat++)
                    {
                        Readings[GridName][t][dim].Add(lat, new Dictionary<int, float>());
                    }
                }
            }
        }

        /// <summary>
        /// For a row such as "[0][0][5], 0.12, -0.03" the first token gives time 0, depth 0,
        /// latitude 5, and the values go to longitude keys 0, 1 and so on. Only LongDimension
        /// values are taken; a shorter row throws after storing the earlier ones, a repeated row
        /// throws on the duplicate key, and unparsable values are skipped, leaving their keys
        /// absent.
        /// </summary>
        void AcceptReadings(string line)
        {
            ProcessLine = ProcessLineType.Reading;

            var toks = line.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var index = toks[0].Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            int t, d, lat;
            int.TryParse(index[0], out t);
            int.TryParse(index[1], out d);
            int.TryParse(index[2], out lat);

            for (int binIndex = 0; binIndex < LongDimension; binIndex++)
            {
                float val = 0f;
                if (float.TryParse(toks[binIndex + 1], System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    Readings[GridName][t][d][lat].Add(binIndex, val);
                }
            }
        }

        #endregion
    }
}
