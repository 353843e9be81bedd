/*
 * Downloads ocean current grids as OPeNDAP ASCII text from the THREDDS server at BaseAddress into
 * a Weather folder under RootFolder. GetCDFWorld makes one fixed request covering water_u and
 * water_v; GetCDF turns a latitude and longitude box into separate water_u and water_v requests
 * through GetCDF_U and GetCDF_V, then joins the two files into one .ascii file for
 * HycomDataSet.LoadFromAsciiFile. Errors caught in the try blocks go to ExceptionHandler instead
 * of the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Drasavo.Hycom
{
    public class HycomDownload
    {
        #region Constructor

        public HycomDownload(string rootFolder)
        {
            RootFolder = rootFolder;
        }

        #endregion

        #region Properties

        public string RootFolder { get; set; }

        /// <summary>
        /// Scheme and host of the THREDDS service that the downloads query.
        /// </summary>
        public string BaseAddress { get; set; } = "https://tds.hycom.org";

        #endregion

        #region Methods

        public string GetCDFWorld()
        {
            var name = "World";

            // %5B and %5D are encoded square brackets; each pair holds an OPeNDAP start:stride:end
            // index range, for time, depth, latitude and longitude in that order.
            var cdfUrl = BaseAddress + "/thredds/dodsC/ESPC-D-V02/u3z/2024.ascii?water_u%5B0:2:32%5D%5B0:1:0%5D%5B0:25:4000%5D%5B0:25:4499%5D,water_v%5B0:2:32%5D%5B0:1:0%5D%5B0:25:4000%5D%5B0:25:4499%5D";

            var fileName = string.Empty;
            try
            {
                var weatherFolder = System.IO.Path.Combine(RootFolder, "Weather");
                if (!System.IO.Directory.Exists(weatherFolder)) System.IO.Directory.CreateDirectory(weatherFolder);
                fileName = System.IO.Path.Combine(weatherFolder, string.Format("{0}.ascii", name));
                new Drasavo.Data.DownLoad.HTTPFileDownLoader(120).GetFile(cdfUrl, fileName);
            }
            catch (Exception ex) { new Drasavo.Data.General.ExceptionHandler(ex); }

            // The path is set before the download starts, so it is returned even when the download
            // threw.
            return fileName;
        }

        public string GetCDF(string fileName, int leftLong, int rightLong, int topLat, int bottomLat)
        {
            try
            {
                var sets = new List<string>();
                // Each part gets a _U or _V suffix; a part that failed comes back as an empty
                // string and is still passed to JoinFile.
                sets.Add(GetCDF_U(fileName + "_U", leftLong, rightLong, topLat, bottomLat));
                sets.Add(GetCDF_V(fileName + "_V", leftLong, rightLong, topLat, bottomLat));

                // Uses the same "Weather" folder the parts go to.
                var fullcvs = System.IO.Path.ChangeExtension(System.IO.Path.Combine(RootFolder, "Weather", fileName), ".ascii");

                new Drasavo.Data.Utils.FileJoiner().JoinFile(sets.ToArray(), fullcvs, false);

                return fullcvs;
            }
            catch (Exception ex) { new Drasavo.Data.General.ExceptionHandler(ex); return string.Empty; }
        }

        public string GetCDF_U(string fileName, int leftLong, int rightLong, int topLat, int bottomLat)
        {
            // These two fill the first bracket as stride and end, giving time indexes 0:2:32; the
            // depth bracket is fixed at 0:1:0.
            int timeRange = 2;
            int depthRange = 32;
            int columnIncrement = 25;
            // Latitude indexes are (lat + 80) × 25 with stride 25; bottomLat −10 and topLat 30
            // give 1750:25:2750.
            int columnStart = (bottomLat + 80) * 25;
            int columnEnd = (topLat + 80) * 25;

            // Negative longitudes move into 0..360, then are halved with integer division and
            // scaled by 25: −20 → 340 → 170 → 4250, and 21 gives 250 just as 20 does.
            int rowStart = leftLong < 0 ? 360 + leftLong : leftLong;
            rowStart = rowStart / 2 * 25;
            int rowEnd = rightLong < 0 ? 360 + rightLong : rightLong;
            rowEnd = rowEnd / 2 * 25;
            // A region across the zero meridian is no one range of the 0..360 axis, so the whole
            // axis is asked for, as GetCDFWorld does.
            if (rowStart > rowEnd)
            {
                rowStart = 0;
                rowEnd = 4499;
            }

            var sMaxLat = string.Format(BaseAddress + "/thredds/dodsC/FMRC_ESPC-D-V02_u3z/FMRC_ESPC-D-V02_u3z_best.ncd.ascii?water_u%5B0:{5}:{6}%5D%5B0:1:0%5D%5B{0}:{4}:{1}%5D%5B{2}:{4}:{3}%5D", columnStart, columnEnd, rowStart, rowEnd, columnIncrement, timeRange, depthRange);

            var tempfile = string.Empty;

            try
            {
                var weatherFolder = System.IO.Path.Combine(RootFolder, "Weather");
                if (!System.IO.Directory.Exists(weatherFolder)) System.IO.Directory.CreateDirectory(weatherFolder);
                tempfile = System.IO.Path.Combine(weatherFolder, string.Format("{0}.ascii", fileName));

                DownloadWithRetries(tempfile, sMaxLat);
            }
            catch (Exception ex) { new Drasavo.Data.General.ExceptionHandler(ex); tempfile = string.Empty; }

            return tempfile;
        }

        /// <summary>
        /// Builds the same index ranges as GetCDF_U against the water_v dataset; the two must stay
        /// in step, since GetReadings reads both grids at the same latitude and longitude
        /// positions.
        /// </summary>
        public string GetCDF_V(string fileName, int leftLong, int rightLong, int topLat, int bottomLat)
        {
            int timeRange = 2;
            int depthRange = 32;
            int columnIncrement = 25;
            int columnStart = (bottomLat + 80) * 25;
            int columnEnd = (topLat + 80) * 25;

            int rowStart = leftLong < 0 ? 360 + leftLong : leftLong;
            rowStart = rowStart / 2 * 25;
            int rowEnd = rightLong < 0 ? 360 + rightLong : rightLong;
            rowEnd = rowEnd / 2 * 25;
            if (rowStart > rowEnd)
            {
                rowStart = 0;
                rowEnd = 4499;
            }

            var sMaxLat = string.Format(BaseAddress + "/thredds/dodsC/FMRC_ESPC-D-V02_v3z/FMRC_ESPC-D-V02_v3z_best.ncd.ascii?water_v%5B0:{5}:{6}%5D%5B0:1:0%5D%5B{0}:{4}:{1}%5D%5B{2}:{4}:{3}%5D", columnStart, columnEnd, rowStart, rowEnd, columnIncrement, timeRange, depthRange);

            var tempfile = string.Empty;

            try
            {
                var weatherFolder = System.IO.Path.Combine(RootFolder, "Weather");
                if (!System.IO.Directory.Exists(weatherFolder)) System.IO.Directory.CreateDirectory(weatherFolder);
                tempfile = System.IO.Path.Combine(weatherFolder, string.Format("{0}.ascii", fileName));

                DownloadWithRetries(tempfile, sMaxLat);
            }
            catch (Exception ex) { new Drasavo.Data.General.ExceptionHandler(ex); tempfile = string.Empty; }

            return tempfile;
        }

        /// <summary>
        /// Calls GetFile until the target file exists, sleeping 1, 2, 3, 4, 5 and 6 seconds after
        /// each failed try; after the sixth it returns without error. Only the file's presence is
        /// checked, so an existing file ends the loop after the first try.
        /// </summary>
        void DownloadWithRetries(string targetName, string url)
        {
            var got = false;
            var sleep = 1000;
            while (!got)
            {
                new Drasavo.Data.DownLoad.HTTPFileDownLoader(300).GetFile(url, targetName);

                if (System.IO.File.Exists(targetName)) break;

                System.Threading.Thread.Sleep(sleep);
                if (sleep > 5000) got = true;
                sleep += 1000;
            }
        }
        #endregion
    }
}
