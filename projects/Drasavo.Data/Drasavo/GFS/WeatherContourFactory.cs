/*
 * Turns a GRIB file into pressure contour files. Process reads the edition and, for edition 2,
 * scans the records and passes them to ProcessGrib2Pressure. That method picks one pressure record
 * per forecast time and writes a .jwf contour file for each one not yet on disk.
 * ProcessGrib2PressureContours lays the values on a longitude/latitude grid and runs Conrec, whose
 * per-segment callback GetContour fills contourDictionary by level. ProcessContours then splits
 * the segments into pairs, drops zero-length ones and joins each level's pieces with
 * WeatherContourLinker, and ContourWriter saves the result. contourDictionary must be null before
 * each record, because contours are only built when it is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Drasavo.Data.Navigation;
using Tortedex.GribCS.Grib2;
using Tortedex.GribCS.Grib1;
using Drasavo.Data.General;
using Drasavo.Data;

namespace Drasavo.GFS
{
    public class WeatherContourFactory
    {
        /// <summary>
        /// Shared by ProcessGrib2PressureContours and the GetContour callback; null means no
        /// contour set has been built yet for the current record.
        /// </summary>
        Dictionary<double, WeatherContour> contourDictionary = null;
        /// <summary>
        /// Level of the last segment received, so GetContour skips the dictionary lookup while
        /// consecutive segments share a level.
        /// </summary>
        double currentContour = 0;
        WeatherContour CurrentWeatherContour = null;


        /// <summary>
        /// Returns the names of the contour files produced or already present. It returns null when
        /// the file is missing, when it is GRIB edition 1, or when an exception is thrown before
        /// the list is built.
        /// </summary>
        public List<string> Process(string gribFile)
        {
            List<string> contourNames=null;
            if (File.Exists(gribFile))
            {
                try
                {
                    if (File.Exists(gribFile))
                    {
                        // The edition is read through a separate stream before this one is opened
                        // for scanning.
                        var gribEdition = DetermineGribEdition(gribFile);
                        using (var f = new FileStream(gribFile, FileMode.Open, FileAccess.Read))
                        {
                            switch (gribEdition)
                            {
                                // An edition 1 file is scanned and read but yields no contour
                                // names.
                                case 1:
                                    var g1 = new Grib1Input(f);
                                    g1.scan(false, false);
                                    byte[] fbytes = new byte[100];
                                    f.Seek(129400, SeekOrigin.Begin);
                                    f.Read(fbytes, 0, 100);
                                    Grib1Data gdat = new Grib1Data(f);
                                    break;
                                case 2:
                                    var g2 = new Grib2Input(f);
                                    
                                    g2.scan(false, false);
                                    var data = new Grib2Data(f);

                                    // The same stream backs both the record scan and the data
                                    // reader.
                                    contourNames = ProcessGrib2Pressure(g2, data, gribFile);

                                    break;
                            }
                            
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions go to ExceptionHandler, and the method then returns whatever
                    // contourNames held at that point.
                    new ExceptionHandler(e);
                }
            }

            return contourNames;
        }

        public ProgressChangedEventHandler OnProgressChanged { get; set; }

        /// <summary>
        /// Does nothing when no OnProgressChanged listener is set.
        /// </summary>
        public void SendProgressMessaage(string str, int progress) {
            if (OnProgressChanged != null) OnProgressChanged(this, new ProgressChangedEventArgs(progress, str));
        }


        public Dictionary<double, WeatherContour> ContourDictionary {
            get => this.contourDictionary;
        }



        /// <summary>
        /// Walks every record whose parameter number matches the first record's. For each one's
        /// forecast time it takes the first record of parameter category 3 at that time. An empty
        /// record list gives an empty result without ever indexing Records[0]. Two matching records
        /// with the same forecast time produce the same name twice.
        /// </summary>
        private List<string> ProcessGrib2Pressure(Grib2Input grib2Input, Grib2Data grib2Data, string gribFile)
        {
            List<string> contourNames = new List<string>();
            using (var recs = grib2Input.Records.Cast<Grib2Record>().Where(record=> record.PDS.ParameterNumber== ((Grib2Record)grib2Input.Records[0]).PDS.ParameterNumber).GetEnumerator())
            {
                while (recs.MoveNext())
                {
                    var selectedForecast = recs.Current;
                    var rec = grib2Input.Records.Cast<Grib2Record>().Where(record => record.PDS.ForecastTime == selectedForecast.PDS.ForecastTime  && record.PDS.ParameterCategory == 3).FirstOrDefault();
                    if (rec != null)
                    {
                        var contourName = GetContourName(gribFile, selectedForecast, "Pressure");
                        // Setting the dictionary to null makes ProcessGrib2PressureContours
                        // rebuild contours for this record instead of skipping it.
                        this.contourDictionary = null;
                        SendProgressMessaage("Processing " + contourName, 0);
                        // An existing file is not regenerated, but its name is still returned.
                        if (!File.Exists(contourName))
                        {
                            ProcessGrib2PressureContours(grib2Data, rec, contourName);
                            
                        }
                        contourNames.Add(contourName);
                    }
                }
            }
            return contourNames;
        }

        private static string  GetContourName(string gribFile, Grib2Record selectedForecast, string name) {
            // The "00" format pads to at least two digits, so hour 6 gives "06" and hour 120 stays
            // "120".
            int forecastTimej = selectedForecast.PDS.ForecastTime;
            DateTime refTimej = selectedForecast.ID.RefTime;
            var extension = Path.GetExtension(gribFile);
            // Example: "c:\gfs\a.grb2", reference date 2024-01-05 and forecast hour 6 give
            // "c:\gfs\a2024010506Pressure.jwf". Only the final extension is cut off.
            var contourName = $"{gribFile.Substring(0, gribFile.Length - extension.Length)}{refTimej.ToString("yyyyMMdd")}{forecastTimej.ToString("00")}{name}.jwf";
            return contourName;
        }



        /// <summary>
        /// Only grid definition template 0, a regular latitude/longitude grid, is handled; any
        /// other template writes no file.
        /// </summary>
        void ProcessGrib2PressureContours(Grib2Data grib2Data, Grib2Record record, string fileName)
        {
            try
            {
                if (record.GDS.Gdtn == 0)
                {
                    double[] lons = new double[record.GDS.Nx];
                    double[] lats = new double[record.GDS.Ny];
                    double[,] data = new double[record.GDS.Nx, record.GDS.Ny];
                    // Contour levels passed to Conrec, from 96000 to 104800, in the same units as
                    // the data values.
                    double[] theConrecVals = new double[] { 96000, 96400, 96800, 97200, 97600, 98000, 98400, 98800, 99600, 100000, 100400, 100800, 101200, 101600, 102000, 102400, 102800, 103200, 103600, 104000, 104400, 104800 };
                    var lat = (double)record.GDS.La1;
                    var lon = (double)record.GDS.Lo1;
                    var gdsOffset = record.getGdsOffset();
                    var pdsOffset = record.getPdsOffset();
                    float[] theData = grib2Data.getData(gdsOffset, pdsOffset);

                    if (theData.Count() > 0)
                    {

                        var currentLat = lat;
                        var currentLon = lon;

                        for (int y = 0; y < record.GDS.Ny; y++)
                        {
                            // A failure inside a row is swallowed: that row's remaining cells stay
                            // 0 and processing continues with the next row.
                            try
                            {
                                // Axis values are the first grid point plus whole multiples of the
                                // spacing; for example, La1 = 10, Dy = 0.25 and y = 4 give 11.
                                currentLat = lat + record.GDS.Dy * y;
                                lats[y] = currentLat;
                                for (int x = 0; x < record.GDS.Nx; x++)
                                {
                                    currentLon = lon + record.GDS.Dx * x;
                                    lons[x] = currentLon;
                                    // Values are stored with x varying fastest, so with Nx = 360
                                    // the cell x = 5, y = 2 reads index 725. Indices past the end
                                    // of the data leave the cell at 0.
                                    var itemIndex = x + y * record.GDS.Nx;
                                    if (itemIndex < theData.Count())
                                    {
                                        float item = theData[itemIndex];
                                        data[x, y] = item;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                
                            }
                        }

                        // Contouring runs only after the dictionary was reset, and the level
                        // fields are cleared so GetContour starts with no current level.
                        if (contourDictionary == null)
                        {
                            this.contourDictionary = new Dictionary<double, WeatherContour>();
                            this.currentContour = 0;
                            this.CurrentWeatherContour = null;
                            List<WeatherContour> allContours = new List<WeatherContour>();

                            // Conrec calls GetContour once per segment, with x values as
                            // longitudes and y values as latitudes.
                            Conrec.Contour(data, lons, lats, theConrecVals, GetContour);

                            allContours = ProcessContours(this.contourDictionary);
                            ContourWriter cw = new ContourWriter();

                            cw.Save(allContours, fileName);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                var eh = new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Endpoints are rounded to one decimal place (12.347 becomes 12.3), so segments meeting at
        /// a point compare exactly equal when the linker matches them.
        /// </summary>
        private void GetContour(double x1, double y1, double x2, double y2, double z)
        {
            int dp = 10;
            double longitude1 = Math.Round(x1 * dp) / dp;
            double latitude1 = Math.Round(y1 * dp) / dp;

            double longitude2 = Math.Round(x2 * dp) / dp;
            double latitude2 = Math.Round(y2 * dp) / dp;

            // A change of level looks up or creates that level's contour. A level of 0 always
            // triggers the lookup, because 0 also marks that there is no current level.
            if (currentContour == 0 || currentContour != z)
            {
                if (!this.ContourDictionary.TryGetValue(z, out this.CurrentWeatherContour))
                {
                    this.CurrentWeatherContour = new WeatherContour(z);
                    this.ContourDictionary.Add(z, this.CurrentWeatherContour);
                }
            }

            if (this.CurrentWeatherContour != null)
            {
                var firstPosition = new GeogPosition(latitude1, longitude1, true);
                var lastPosition = new GeogPosition(latitude2, longitude2, true);
                // Both endpoints are appended, so Positions holds one consecutive pair per
                // segment, which ProcessContours relies on.
                this.CurrentWeatherContour.Positions.Add(firstPosition);
                this.CurrentWeatherContour.Positions.Add(lastPosition);
            }

            currentContour = z;
        }

        /// <summary>
        /// Reads the edition through Grib1Input for both edition 1 and 2 files, on a stream that is
        /// closed on return.
        /// </summary>
        int DetermineGribEdition(string gribFile) {

            using var fs = new FileStream(gribFile, FileMode.Open, FileAccess.Read);
            var g1 = new Grib1Input(fs);

            return g1.Edition;
        }

        /// <summary>
        /// Splits each level's pair list into two-point contours, skipping pairs whose endpoints
        /// are identical. It then links each level's pieces separately, so contours of different
        /// levels never join.
        /// </summary>
        List<WeatherContour> ProcessContours(Dictionary<double, WeatherContour> contourDictionary) {
            var groupedContourts = new List<WeatherContour>();
            //FOR ADJUSTING CONTOURS than have repeating coordinates within a contour
            foreach (var weatherContour in contourDictionary.Values) {
                var sortedLine = new WeatherContour(weatherContour.Value);
                // Steps two positions at a time, so an odd trailing position is never read.
                for (int i = 0; i <= weatherContour.Positions.Count-2; i += 2){
                    
                    var p1 = weatherContour.Positions[i];
                    var p2 = weatherContour.Positions[i+1];
                    if (p1.Latitude != p2.Latitude || p1.Longitude != p2.Longitude) {
                        sortedLine = new WeatherContour(weatherContour.Value);
                        sortedLine.Positions.Add(p1);
                        sortedLine.Positions.Add(p2);
                        groupedContourts.Add(sortedLine);
                    }
                }
            }

            var grouped = groupedContourts
                .GroupBy(c => c.Value)
                .Select(group => new { Value = group.Key, WeatherContours = group.ToList() });

            var links = new List<WeatherContour>();
            foreach (var contourValueGroup in grouped) {
                List<WeatherContour> readyForLink = contourValueGroup.WeatherContours.ToList();
                var wcl = new WeatherContourLinker();
                // LinkNew extends the piece objects it is given and returns them.
                var linked = wcl.LinkNew(readyForLink);
                links.AddRange(linked);
            }
            return links;
        }
    }
}
