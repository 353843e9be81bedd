/*
 * Downloads regional GFS weather and wave forecasts from a GRIB filter web service, joins them
 * into one GRIB file per region, and zips that file together with derived and fixed currents
 * files. GFSDownLoad works as a state machine: Initialise sets the root folder and the first
 * region, then ProcessAll calls GetGribs repeatedly. Each pass handles the region in DownloadFile
 * and then advances it until World is reached. For each region the 6-hourly forecast steps are
 * fetched as separate files, concatenated and deleted, the atmospheric file is handed to a contour
 * factory, the wave file is appended, and every listed file is zipped and then deleted.
 * GribDateTimeConverter turns a GRIB1 or GRIB2 record's reference time plus its forecast offset
 * into a display string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Drasavo.Data;
using Drasavo.Data.DownLoad;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Drasavo.GFS;
using Tortedex.GribCS;
using Tortedex.GribCS.Grib1;
using Tortedex.GribCS.Grib2;

namespace Drasavo.GFS
{
    /// <summary>
    /// DownloadFile and DownloadState carry progress from one GetGribs pass to the next. Initialise
    /// must set RootFolder before any download, since every path is built from it and Path.Combine
    /// rejects null.
    /// </summary>
    public class GFSDownLoad
    {
        #region Private Parameters

        /// <summary>
        /// Size in bytes of the copy buffer used by JoinFile and AppendFile; it sets only how much
        /// is copied at a time, not what the output contains.
        /// </summary>
        private int m_blockSize = 4096;

        #endregion

        #region Public Properties

        /// <summary>
        /// ProcessAll keeps calling GetGribs only while this is DoNext; a pass sets DownLoading and
        /// then ends with either DoNext or Complete.
        /// </summary>
        public DownloadState DownloadState { get; set; }

        /// <summary>
        /// Region handled by the next GetGribs pass. The pass increments its underlying value, so
        /// regions are visited in numeric enum order starting from the value set here.
        /// </summary>
        public WeatherFile DownloadFile { get; set; }
        
        /// <summary>
        /// Base folder for every file written; only Initialise sets it, and TargetFolder and the
        /// per-hour GetGrib both place files in its Weather subfolder.
        /// </summary>
        public string RootFolder { get; private set; }

        /// <summary>
        /// Scheme and host of the GRIB filter service that GetGrib queries.
        /// </summary>
        public string BaseAddress { get; set; } = "http://nomads.ncep.noaa.gov";
        #endregion

        /// <summary>
        /// Must run before ProcessAll: it records the root folder and primes the loop with
        /// NorthAtlantic and DoNext, so a run covers each underlying enum value from NorthAtlantic
        /// up to and including World.
        /// </summary>
        public void Initialise(string rootFolder)
        {
            RootFolder = rootFolder;
            DownloadState = DownloadState.Initialising;

            DownloadFile = WeatherFile.NorthAtlantic;
            DownloadState = DownloadState.DoNext;
        }

        /// <summary>
        /// A settable delegate rather than an event, so assigning it replaces any earlier handler;
        /// SendProgressMessaage invokes it, and ProcessGrib forwards it to the contour factory.
        /// </summary>
        public ProgressChangedEventHandler OnProgressChanged { get; set; }

        /// <summary>
        /// Raises OnProgressChanged with this object as sender and the text as user state; with no
        /// handler set the call does nothing.
        /// </summary>
        public void SendProgressMessaage(string str, int progress)
        {
            if (OnProgressChanged != null)
            {
                OnProgressChanged(this, new ProgressChangedEventArgs(progress, str));
            }
        }

        /// <summary>
        /// Process All is a single process which continues until complete
        /// </summary>
        public void ProcessAll()
        {
            // Runs synchronously on the caller's thread until a pass leaves the state other than
            // DoNext, which GetGribs does by setting Complete once DownloadFile has reached World.
            while (DownloadState == DownloadState.DoNext)
            {
                GetGribs();
            }
        }

        /// <summary>
        /// Weather subfolder of RootFolder, where the joined GRIB files, the fixed currents files
        /// and the zips all live.
        /// </summary>
        public string TargetFolder
        {
            get
            {
                return System.IO.Path.Combine(RootFolder, "Weather");
            }
        }

        # region Internal Dispatch Handler
        /// <summary>
        /// One pass for the region in DownloadFile: download and join the atmospheric GRIB, derive
        /// extra files from it, append the wave GRIB, collect the fixed currents files, zip them
        /// all, then advance DownloadFile or mark the run Complete.
        /// </summary>
        private void GetGribs()
        {
            #region Read Vars From Config
            #region MainParams
            // Model used by every regional case other than World (GFS100) and WorldHighRes
            // (GFS025), not only by NorthAtlantic.
            GribModel North_Atlantic_model = GribModel.GFS050;
            // The per-hour GetGrib sends each level and filter as an "&name=on" query pair, so the
            // enum member names themselves become query keys; for example lev_surface gives
            // "&lev_surface=on".
            GribLevel[] NA_levels = new List<GribLevel>()
                {
                    GribLevel.lev_10_m_above_ground, 
                    GribLevel.lev_mean_sea_level,
                    GribLevel.lev_surface
                }.ToArray();

            GribFilter[] NA_filters = new List<GribFilter>()
                {
                    GribFilter.var_PRATE, 
                    GribFilter.var_PRMSL, 
                    GribFilter.var_UGRD, 
                    GribFilter.var_VGRD, 
                    GribFilter.var_TMP
                }.ToArray();
            #endregion

            #region Wave Params
            GribModel wave_model = GribModel.GFS_Grid_Wave;
            // A single element holding the default GribLevel value, so every wave request still
            // carries exactly one level pair, built from that value's ToString.
            GribLevel[] wave_levels = new GribLevel[1];
            GribFilter[] wave_filters = new GribFilter[] { GribFilter.var_HTSGW, GribFilter.var_SWDIR };
            // Adds var_DIRPW to the wave variables; only the World case uses this set, and the
            // other regions use wave_filters.
            GribFilter[] extended_wave_filters = new GribFilter[] { GribFilter.var_HTSGW, GribFilter.var_SWDIR, GribFilter.var_DIRPW };
            #endregion

            #endregion

            // Skips the download when called in any other state, yet DownloadFile still advances
            // at the end of the method because that step sits outside this block.
            if (DownloadState == DownloadState.DoNext)
            {
                // Collects every file to be zipped; AddIfValidFile adds only existing, non-empty
                // paths and skips duplicates.
                List<string> fileList = new List<string>();
                // Set only when ProcessGrib runs; it holds the files the contour factory produced,
                // which are appended to fileList after the switch.
                List<string> fileList2 = null;
                // necessary for zips, because the file goes out of scope
                string fullFile = string.Empty;

                // Stays DownLoading for the rest of the pass and is only set back to DoNext or
                // Complete at the very end.
                DownloadState = DownloadState.DownLoading;

                // download first and export later in an attempt to free the memory used so the first export can be achieved without a memory problem
                #region Parameters
                bool hiDev = true;

                bool Wave_Process = true;

                string targName = string.Empty;

                #endregion
                #region DownloadSwitch

                // Each case passes fixed bounds in the order left longitude, right longitude, top
                // latitude, bottom latitude. A value with no case falls to default and downloads
                // nothing, so fullFile stays empty and the pass ends with the "Cant Zip Grib" log
                // entry.
                switch (DownloadFile)
                {
                    case WeatherFile.World:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            // ProcessGrib runs only when the joined file exists and has content,
                            // as checked by AddIfValidFile.
                            fullFile = GetGrib("World", -180, 180, 85, -85, GribModel.GFS100, NA_levels, NA_filters, hiDev); // NOTE last parameter is 'process' to stop process running, does not affect download.
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        if (Wave_Process)
                        {
                            // ProcessGrib has already read fullFile, so the wave data appended
                            // here takes no part in the contour processing; the wave file stays in
                            // fileList and is zipped and deleted with the rest.
                            string resultFile = GetGrib("WorldSwell", -180, 180, 85, -85, wave_model, wave_levels, extended_wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                            if (AddIfValidFile(fileList, resultFile))
                            {
                                // add this to fullFile
                                AppendFile(new string[] { resultFile }, fullFile);
                            }
                        }
                        #endregion
                        #region Currents
                        #region Fixed
                        // Currents files are not downloaded. They are added only if already
                        // present and non-empty in TargetFolder, and because ZipGrib deletes every
                        // listed file they are gone after a successful zip, so a later pass
                        // includes them only if they have been recreated.
                        targName = System.IO.Path.Combine(TargetFolder, "WorldCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        targName = System.IO.Path.Combine(TargetFolder, "WorldCurrentsB.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        #endregion
                        break;
                    // Experimenting with the resolution of GRIB file (0.25) versus 0.50
                    case WeatherFile.WorldHighRes:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            fullFile = GetGrib("WorldHighRes", -180, 180, 85, -85, GribModel.GFS025, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                // This break leaves the switch: WorldHighRes only downloads and
                                // joins the GFS025 file, with no ProcessGrib, wave data or
                                // currents, and both exits from the case behave the same.
                                break;
                            }
                        }

                        #endregion
                        break;
                    case WeatherFile.NorthAtlantic:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            // Bounds -80..18 longitude and 67..0 latitude; the swell request below
                            // uses the same numbers, so both files cover the same area.
                            fullFile = GetGrib("NorthAtlantic", -80, 18, 67, 0, North_Atlantic_model, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        if (Wave_Process)
                        {
                            string resultFile = GetGrib("NorthAtlanticSwell", -80, 18, 67, 0, wave_model, wave_levels, wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                            if (AddIfValidFile(fileList, resultFile))
                            {
                                // add this to fullFile
                                AppendFile(new string[] { resultFile }, fullFile);
                            }
                        }
                        #endregion
                        #region Fixed

                        targName = System.IO.Path.Combine(TargetFolder, "NorthAtlanticCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        targName = System.IO.Path.Combine(TargetFolder, "NorthAtlanticCurrentsB.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        break;
                    case WeatherFile.SouthAtlantic:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            fullFile = GetGrib("SouthAtlantic", -80, 18, 0, -60, North_Atlantic_model, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        // Unlike World and NorthAtlantic, these regions request waves only when
                        // fullFile is non-empty, which is false only when GetGrib caught an
                        // exception. A joined file of zero length still has a non-empty path and
                        // passes this check.
                        if (!string.IsNullOrEmpty(fullFile))
                        {
                            if (Wave_Process)
                            {
                                string resultFile = GetGrib("SouthAtlanticSwell", -80, 18, 0, -60, wave_model, wave_levels, wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                                if (AddIfValidFile(fileList, resultFile))
                                {
                                    // add this to fullFile
                                    AppendFile(new string[] { resultFile }, fullFile);
                                }
                            }
                        }
                        #endregion
                        #region Fixed

                        targName = System.IO.Path.Combine(TargetFolder, "SouthAtlanticCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        targName = System.IO.Path.Combine(TargetFolder, "SouthAtlanticCurrentsB.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        break;
                    case WeatherFile.Indian:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            fullFile = GetGrib("Indian", 18, 120, 35, -60, North_Atlantic_model, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        if (!string.IsNullOrEmpty(fullFile))
                        {
                            if (Wave_Process)
                            {
                                string resultFile = GetGrib("IndianSwell", 18, 120, 35, -60, wave_model, wave_levels, wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                                if (AddIfValidFile(fileList, resultFile))
                                {
                                    // add this to fullFile
                                    AppendFile(new string[] { resultFile }, fullFile);
                                }
                            }
                        }

                        #endregion
                        #region Fixed

                        // Indian, EastPacific and WestPacific each add one fixed currents file,
                        // while World, the two Atlantic cases and Europe each add two.
                        targName = System.IO.Path.Combine(TargetFolder, "IndianCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        break;
                    case WeatherFile.EastPacific:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            fullFile = GetGrib("EastPacific", 105, 179, 60, -60, North_Atlantic_model, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        if (!string.IsNullOrEmpty(fullFile))
                        {
                            if (Wave_Process)
                            {
                                string resultFile = GetGrib("EastPacificSwell", 105, 179, 60, -60, wave_model, wave_levels, wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                                if (AddIfValidFile(fileList, resultFile))
                                {
                                    // add this to fullFile
                                    AppendFile(new string[] { resultFile }, fullFile);
                                }
                            }
                        }

                        #endregion
                        #region Fixed

                        targName = System.IO.Path.Combine(TargetFolder, "EastPacificCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        break;
                    case WeatherFile.WestPacific:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            fullFile = GetGrib("WestPacific", -180, -70, 60, -60, North_Atlantic_model, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        if (!string.IsNullOrEmpty(fullFile))
                        {
                            if (Wave_Process)
                            {
                                string resultFile = GetGrib("WestPacificSwell", -180, -70, 60, -60, wave_model, wave_levels, wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                                if (AddIfValidFile(fileList, resultFile))
                                {
                                    // add this to fullFile
                                    AppendFile(new string[] { resultFile }, fullFile);
                                }
                            }
                        }

                        #endregion
                        #region Fixed

                        targName = System.IO.Path.Combine(TargetFolder, "WestPacificCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        break;
                    case WeatherFile.Europe:
                        #region Gribs
                        // match this to the file extent to get the right downloade files and currents files
                        if (hiDev)
                        {
                            fullFile = GetGrib("Europe", -20, 80, 72, 30, North_Atlantic_model, NA_levels, NA_filters, hiDev);
                            if (AddIfValidFile(fileList, fullFile))
                            {
                                fileList2 = ProcessGrib(fullFile);
                            }
                        }

                        if (!string.IsNullOrEmpty(fullFile))
                        {
                            if (Wave_Process)
                            {
                                string resultFile = GetGrib("EuropeSwell", -20, 88, 72, 30, wave_model, wave_levels, wave_filters, hiDev);// NOTE last parameter is 'process' to stop process running, does not affect download.
                                if (AddIfValidFile(fileList, resultFile))
                                {
                                    // add this to fullFile
                                    AppendFile(new string[] { resultFile }, fullFile);
                                }
                            }
                        }

                        #endregion
                        #region Fixed

                        targName = System.IO.Path.Combine(TargetFolder, "EuropeCurrents.ascii");
                        AddIfValidFile(fileList, targName);
                        targName = System.IO.Path.Combine(TargetFolder, "EuropeCurrentsB.ascii");
                        AddIfValidFile(fileList, targName);
                        #endregion
                        break;
                    default:
                        break;
                }
                #endregion
                if (fileList2 != null)
                {
                    // add any additional file e.g Currents
                    fileList.AddRange(fileList2);
                }

                // fullFile is empty only when GetGrib caught an exception or the region had no
                // case. ZipGrib then checks again that the file exists and is non-empty, so an
                // empty joined file produces neither a zip nor any deletion.
                if (!string.IsNullOrEmpty(fullFile))
                {
                    ZipGrib(fullFile, fileList);
                }
                else
                {
                    // The logger is used only through its constructor; the object itself is
                    // discarded.
                    new WindowsEventLog("Cant Zip Grib: target file is blank");
                }
            }

            // Compares underlying enum values: a region before World steps to the next value and
            // asks for another pass, while World or any later value ends the run with Complete
            // after this pass.
            if (DownloadFile < WeatherFile.World)
            {
                DownloadFile++;
                DownloadState = DownloadState.DoNext;
            }
            else
            {
                DownloadState = DownloadState.Complete;
            }
        }

        /// <summary>
        /// Returns true when fName is a non-empty path to an existing file of at least one byte,
        /// and adds it unless it is already listed. A duplicate still returns true, so the result
        /// means "usable" rather than "newly added".
        /// </summary>
        bool AddIfValidFile(List<string> fileList, string fName)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(fName))
            {
                if (File.Exists(fName))
                {  // and is not empty
                    FileInfo f = new FileInfo(fName);
                    if (f.Length > 0)
                    {
                        if (!fileList.Contains(fName))
                        {
                            fileList.Add(fName);
                        }
                        result = true;
                    }
                }
            }
            return result;
        }
        #endregion

        #region External Dispatch Handler

        /// <summary>
        /// Downloads forecast hours 0, 6, ..., 120 for one region and model, concatenates them into
        /// TargetFolder's fileName.Grb and returns that path; the result is an empty string only
        /// when an exception is caught.
        /// </summary>
        public string GetGrib(string fileName, int leftLong, int rightLong, int topLat, int bottomLat,
            GribModel model, GribLevel[] levels, GribFilter[] filters, bool process = true)
        {
            string finalFile = string.Empty;
            List<string> fileList = new List<string>();

            try
            {
                // Today's local date as yyyyMMdd, which the per-hour GetGrib places in the run
                // directory; only the 00z run of that date is requested.
                string year = string.Format("{0}{1:00}{2:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                finalFile = Path.Combine(TargetFolder, string.Format("{0}.Grb", fileName));

                // Deleted up front so that if a download throws before JoinFile runs, no earlier
                // data is left under this name.
                if (File.Exists(finalFile))
                {
                    File.Delete(finalFile);
                }
                // 21 steps; for "NorthAtlantic" the step files run from NorthAtlantic00.Grb,
                // NorthAtlantic06.Grb, ... to NorthAtlantic120.Grb.
                for (int hr = 0; hr <= 120; hr += 6)
                {
                    string Sgrbfile = GetGrib(fileName, hr, leftLong, rightLong, topLat, bottomLat, year, model, levels, filters);
                    // A missing step file stops the loop, so later hours are never requested and
                    // the joined file holds only the steps before the gap. A step file that exists
                    // but is empty is left out without stopping the loop.
                    if (!string.IsNullOrEmpty(Sgrbfile) && File.Exists(Sgrbfile))
                    {
                        FileInfo f = new FileInfo(Sgrbfile);
                        if (f.Exists)
                        {
                            if (f.Length > 0)
                            {
                                fileList.Add(f.FullName);
                                Console.WriteLine(string.Format("{0:dd-MMM-yy HH:mm:ss} Collecting {1}", DateTime.Now, f.FullName));
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("Grib file not available, aborting this batch");
                        break;
                    }
                }
                // JoinFile also deletes each step file once it has been copied. With no collected
                // files it still creates finalFile with zero length, so the returned path is
                // non-empty even though the file holds no data.
                JoinFile(fileList.ToArray(), finalFile);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "GetGrib");
                finalFile = string.Empty;
            }
            return finalFile;
        }

        /// <summary>
        /// Adds every path in fileList to a zip named after targetName with a .zip extension
        /// (NorthAtlantic.Grb becomes NorthAtlantic.zip), calling ZipController once per file with
        /// the same target, then deletes all listed files. Nothing happens unless targetName exists
        /// and is non-empty.
        /// </summary>
        private void ZipGrib(string targetName, List<string> fileList)
        {
            FileInfo f = new FileInfo(targetName);
            if (f.Exists)
            {
                if (f.Length > 0)
                {
                    targetName = Path.ChangeExtension(targetName, ".zip");

                    foreach (string file in fileList)
                    {
                        ZipController.Zip(file, targetName);
                    }

                    File.SetCreationTime(targetName, DateTime.Now);
                    // The list normally contains targetName itself, since AddIfValidFile accepted
                    // it earlier, so the joined GRIB is removed together with the wave, derived
                    // and currents files.
                    DeleteFiles(fileList.ToArray());
                }
            }
        }

        /// <summary>
        /// Sometimes the file does not exist, so if a file cannot be deleted
        /// carry on with the rest
        /// </summary>
        /// <param name="fileList"></param>
        private void DeleteFiles(string[] fileList)
        {
            // Works on a copy and walks it from the last index to the first; each failure is
            // swallowed on its own, so one locked or missing file does not stop the rest.
            List<string> Flist = new List<string>();
            Flist.AddRange(fileList);
            int k = Flist.Count - 1;
            while (k >= 0)
            {
                try
                {
                    File.Delete(Flist[k]); // can throw exception here
                }
                catch
                {
                }

                k--;
            }
        }
        #endregion

        #region Support Functions
        /// <summary>
        /// Runs the contour factory on a joined GRIB and returns the list of files it produced; an
        /// empty list comes back when the name is empty or the file is missing or of zero length.
        /// </summary>
        private List<string> ProcessGrib(string targetName)
        {
            List<string> currentsFileList = new List<string>();
            if (!string.IsNullOrEmpty(targetName))
            {
                FileInfo f = new FileInfo(targetName);
                if (f.Exists)
                {
                    if (f.Length > 0)
                    {
                        WeatherContourFactory wcf = new WeatherContourFactory();
                        // Adds the delegate currently held in OnProgressChanged; a handler
                        // assigned to this object later does not reach this factory.
                        wcf.OnProgressChanged += OnProgressChanged;
                        currentsFileList = wcf.Process(targetName);
                    }
                }
            }
            return currentsFileList;
        }

        /// <summary>
        /// Builds one filter-service request for forecast hour hr and downloads it to
        /// Weather\fileName{hr:00}.Grb. The path is returned whether or not a file was produced, so
        /// callers check existence and length themselves.
        /// </summary>
        public string GetGrib(string fileName, int hr, int leftLong, int rightLong, int topLat, int bottomLat, string runtTime, GribModel model, GribLevel[] levels, GribFilter[] filters)
        {
            string resultFile = string.Empty;
            resultFile = Path.Combine(Path.Combine(RootFolder, "Weather"), string.Format("{0}{1:00}.Grb", fileName, hr));

            // Removing any old step file first means the caller's existence check reflects only
            // this download.
            if (File.Exists(resultFile))
            {
                File.Delete(resultFile);
            }

            #region Setup passed filters
            StringBuilder sbOpts = new StringBuilder();
            foreach (GribLevel lev in levels)
            {
                // Enum ToString gives the member name, so GribLevel.lev_mean_sea_level becomes
                // "&lev_mean_sea_level=on".
                sbOpts.Append(string.Format("&{0}=on", lev.ToString()));
            }
            foreach (GribFilter filter in filters)
            {
                sbOpts.Append(string.Format("&{0}=on", filter.ToString()));
            }
            // Bounds are sent as given; -80, 18, 67, 0 gives
            // "&subregion=&leftlon=-80&rightlon=18&toplat=67&bottomlat=0".
            string subregion = string.Format("&subregion=&leftlon={0}&rightlon={1}&toplat={2}&bottomlat={3}", leftLong, rightLong, topLat, bottomLat);
            #endregion
            string link = string.Empty;
            string modelString = string.Empty;
            // Each model picks a filter script, a file name with hr padded to three digits (6
            // gives f006, 120 gives f120) and a dir value whose slashes are URL-encoded as %2F;
            // every request names the t00z run. A model with no case leaves both strings empty, so
            // the request is only the option pairs.
            switch (model)
            {
                case GribModel.GEFS025:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gefs_atmos_0p25s.pl?file=gec00.t00z.pgrb2s.0p25.f{0:000}", hr);
                    modelString = string.Format(@"&dir=%2Fgefs.{0}%2F00%2Fatmos%2Fpgrb2sp25", runtTime);
                    break;
                case GribModel.GEFS050:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gefs_atmos_0p50b.pl?file=gec00.t00z.pgrb2b.0p50.f{0:000}", hr);
                    modelString = string.Format(@"&dir=%2Fgefs.{0}%2F00%2Fatmos%2Fpgrb2bp5", runtTime);
                    break;
                case GribModel.GFS025Hrly:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gfs_0p25_1hr.pl?file=gfs.t00z.pgrb2.0p25.f{0:000}", hr);
                    modelString = string.Format(@"&dir=%2Fgfs.{0}%2F00%2Fatmos", runtTime);
                    break;
                case GribModel.GFS025:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gfs_0p25.pl?file=gfs.t00z.pgrb2.0p25.f{0:000}", hr);
                    modelString = string.Format(@"&dir=%2Fgfs.{0}%2F00%2Fatmos", runtTime);
                    break;
                case GribModel.GFS050:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gfs_0p50.pl?file=gfs.t00z.pgrb2full.0p50.f{0:000}", hr);
                    modelString = string.Format(@"&dir=%2Fgfs.{0}%2F00%2Fatmos", runtTime);
                    break;
                case GribModel.GFS100:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gfs_1p00.pl?file=gfs.t00z.pgrb2.1p00.f{0:000}", hr);
                    modelString = string.Format(@"&dir=%2Fgfs.{0}%2F00%2Fatmos", runtTime);
                    break;
                case GribModel.GFS_Grid_Wave:
                    link = string.Format(BaseAddress + @"/cgi-bin/filter_gfswave.pl?file=gfswave.t00z.global.0p25.f{0:000}.grib2", hr);
                    modelString = string.Format(@"&dir=%2Fgfs.{0}%2F00%2Fwave%2Fgridded", runtTime);
                    break;
                default:
                    break;
            }

            // Parts are joined in this order: script and file, levels, variables, subregion, dir.
            string busOpts = link + sbOpts.ToString() + subregion + modelString;
            HTTPFileDownLoader f = new HTTPFileDownLoader(120);
            // No result of GetFile is read here; the caller's check of file existence and length
            // is the only sign of whether the step arrived.
            f.GetFile(busOpts, resultFile);

            // Sent after GetFile returns and always with progress 0, so the handler gets one
            // message per step rather than a percentage.
            SendProgressMessaage("Getting " + resultFile, 0);

            return resultFile;
        }

        /// <summary>
        /// Sends one fixed request through PutData and copies any response body into
        /// Weather\Weather.Grb in 2048-byte chunks; when PutData fails the stream stays null and
        /// nothing is written.
        /// </summary>
        public void GetGribStream()
        {
            string folder = Path.Combine(RootFolder, "Weather");

            System.IO.Stream respStream = null;
            string resultFile = string.Empty;

            resultFile = Path.Combine(folder, "Weather.Grb");
            FileStream writeFile = null;

            string testLink = BaseAddress + "/cgi-bin/filter_gens.pl?file=gec00.t00z.pgrb2f00&lev_10_m_above_ground=on&lev_mean_sea_level=on&lev_surface=on&var_CPRAT=on&var_PRATE=on&var_PRMSL=on&var_UGRD=on&var_VGRD=on&subregion=&leftlon=-80&rightlon=10&toplat=67&bottomlat=0&dir=%2Fgefs.20141018%2F00%2Fpgrb2";
            string data = string.Empty;
            PutData(testLink, data, out respStream);

            if (respStream != null)
            {
                // The using block disposes the response stream, and Flush(true) pushes the output
                // to disk before it is closed.
                using (respStream)
                {
                    writeFile = File.Create(resultFile);
                    int readSize = 2048;
                    byte[] buffer = new byte[2048];
                    while (true)
                    {
                        readSize = respStream.Read(buffer, 0, buffer.Length);
                        if (readSize <= 0)
                            break;
                        writeFile.Write(buffer, 0, readSize);
                    }
                    writeFile.Flush(true);
                    writeFile.Close();
                    writeFile.Dispose();
                    writeFile = null;
                }
            }
        }

        /// <summary>
        /// Concatenates the listed files in order into outFile, which is created or truncated,
        /// deleting each input after it is copied; paths that do not exist are skipped. GRIB files
        /// are sequences of self-contained messages, so the result is one multi-message file.
        /// Exceptions are not caught here and reach GetGrib's handler.
        /// </summary>
        public void JoinFile(string[] fileList, string outFile)
        {
            List<System.IO.FileInfo> files = new List<System.IO.FileInfo>();

            for (int i = 0; i < fileList.Length; i++)
            {
                // test the files exist first
                FileInfo f = new FileInfo(fileList[i]);
                if (f.Exists)
                {
                    files.Add(f);
                }
            }

            System.IO.FileStream outFileStream = null;
            try
            {
                // Open the output stream.
                outFileStream = System.IO.File.Open(outFile, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                int readBytes;
                // Create a buffer to hold the read data.
                byte[] buffer = new byte[m_blockSize];
                // Loop over all the files.
                for (int i = 0; i < files.Count; i++)
                {
                    System.IO.FileStream inFileStream = null;
                    try
                    {
                        // Open an input stream.
                        inFileStream = System.IO.File.Open(files[i].FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                        // Call Read and check that its return value is greater than zero.
                        // If it's not, there is no more data left in the file.
                        while ((readBytes = inFileStream.Read(buffer, 0, m_blockSize)) > 0)
                        {
                            // Write that many bytes to the output stream using Write.
                            outFileStream.Write(buffer, 0, readBytes);
                        }
                    }
                    finally
                    {
                        // Close the file regardless of whether or not we were successful.
                        if (inFileStream != null)
                        {
                            // The delete sits in finally, so an input that was opened is deleted
                            // even if copying it failed part way.
                            inFileStream.Close();
                            // Delete the original file
                            files[i].Delete();
                        }
                    }
                }

                // write the buffer to the file. Without this it attempts In some cases to re-read it as part of zip
                outFileStream.Flush();
            }
            finally
            {
                // Close the file regardless of whether or not we were successful.
                if (outFileStream != null)
                {
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Appends the listed files to the end of outFile, creating it if it is missing, and leaves
        /// the inputs in place. Unlike JoinFile it catches and logs every exception, including one
        /// raised by an empty or invalid outFile path.
        /// </summary>
        public void AppendFile(string[] fileList, string outFile)
        {
            try
            {
                List<System.IO.FileInfo> files = new List<System.IO.FileInfo>();

                for (int i = 0; i < fileList.Length; i++)
                {
                    // test the files exist first
                    FileInfo f = new FileInfo(fileList[i]);
                    if (f.Exists)
                    {
                        files.Add(f);
                    }
                }

                System.IO.FileStream outFileStream = null;
                try
                {
                    // Open the output stream.
                    outFileStream = System.IO.File.Open(outFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None);
                    int readBytes;
                    // Create a buffer to hold the read data.
                    byte[] buffer = new byte[m_blockSize];
                    // Loop over all the files.
                    for (int i = 0; i < files.Count; i++)
                    {
                        System.IO.FileStream inFileStream = null;
                        try
                        {
                            // Open an input stream.
                            inFileStream = System.IO.File.Open(files[i].FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                            // Call Read and check that its return value is greater than zero.
                            // If it's not, there is no more data left in the file.
                            while ((readBytes = inFileStream.Read(buffer, 0, m_blockSize)) > 0)
                            {
                                // Write that many bytes to the output stream using Write.
                                outFileStream.Write(buffer, 0, readBytes);
                            }
                        }
                        finally
                        {
                            // Close the file regardless of whether or not we were successful.
                            if (inFileStream != null)
                            {
                                inFileStream.Close();
                            }
                        }
                    }

                    outFileStream.Flush();
                }
                finally
                {
                    // Close the file regardless of whether or not we were successful.
                    if (outFileStream != null)
                    {
                        outFileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "DailyCollection GFS Download AppendFile() ");
            }
        }


        /// <summary>
        /// Sends sData as a UTF-8 body with HTTP PUT and returns the response body through
        /// responseStream. On any exception it logs, leaves responseStream null and returns false;
        /// HttpWebRequest.GetResponse throws WebException for error status codes, so those end up
        /// here too.
        /// </summary>
        bool PutData(string sURL, string sData, out System.IO.Stream responseStream)
        {
            responseStream = null;
            try
            {
                byte[] requestData = new UTF8Encoding().GetBytes(sData);

                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(sURL);
                httpRequest.Method = "PUT";
                httpRequest.ContentType = "text/xml";
                // Must be set before GetRequestStream; with an empty sData it is 0 and the body is
                // empty.
                httpRequest.ContentLength = requestData.Length;

                Stream requestStream = httpRequest.GetRequestStream();
                requestStream.Write(requestData, 0, requestData.Length);
                requestStream.Close();

                HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                responseStream = httpResponse.GetResponseStream();
            }
            catch (Exception ex)
            {
                string s = string.Format("Error weather update: ERROR {0}", ex.Message);
                new ExceptionHandler(ex, s);
                return false;
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Formats the valid time of a GRIB record, meaning its reference time plus the forecast
    /// offset, as a string.
    /// </summary>
    public class GribDateTimeConverter 
    {

        /// <summary>
        /// Accepts only an exact Grib1Record or Grib2Record, because GetType() is compared for
        /// equality, so a subclass instance falls through. Anything else, null included, yields
        /// string.Empty rather than null; a valid time is formatted by DateTimeConverter.
        /// </summary>
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? result = null;
            if (value != null)
            {
                // GRIB1 reads the unit and base time from PDS, while GRIB2 reads the unit from
                // PDS.TimeRangeUnit and the reference time from ID.RefTime.
                if (value.GetType() == typeof(Tortedex.GribCS.Grib1.Grib1Record))
                {
                    Tortedex.GribCS.Grib1.Grib1Record v = (Tortedex.GribCS.Grib1.Grib1Record)value;
                    result = ConvertValue(v.PDS.TimeUnitValue, v.PDS.BaseTime, v.PDS.ForecastTime);
                }

                if (value.GetType() == typeof(Tortedex.GribCS.Grib2.Grib2Record))
                {
                    Grib2Record v = (Grib2Record)value;
                    result = ConvertValue(v.PDS.TimeRangeUnit, v.ID.RefTime, v.PDS.ForecastTime);
                }
            }

            if (result.HasValue)
            {
                DateTimeConverter converter = new DateTimeConverter();
                return converter.Convert(result, typeof(string), null, null);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds forecastTime to baseTime in the unit given by the code. Unit 1 with base 00:00 and
        /// forecast 6 gives 06:00, and unit 5 with forecast 2 adds 20 years. Any unlisted code,
        /// such as 10, is treated as hours, so every path assigns a value; very large offsets can
        /// throw ArgumentOutOfRangeException from the DateTime Add methods.
        /// </summary>
        DateTime? ConvertValue(int timeUnitValue, DateTime baseTime, int forecastTime)
        {
            DateTime? result = null;
            switch (timeUnitValue)
            {
                case 0:  // mins

                    result = baseTime.AddMinutes(forecastTime);
                    break;
                case 1:  // hours
                default:
                    result = baseTime.AddHours(forecastTime);
                    break;
                case 2:  // day
                    result = baseTime.AddDays(forecastTime);
                    break;
                case 3:
                    result = baseTime.AddMonths(forecastTime);
                    break;
                case 4:
                    result = baseTime.AddYears(forecastTime);
                    break;
                case 5: // 10 years,
                    result = baseTime.AddYears(forecastTime * 10);
                    break;
                case 6: // Normals - 30 Years.
                    result = baseTime.AddYears(forecastTime * 30);
                    break;
                case 7: // A century, 
                    result = baseTime.AddYears(forecastTime * 100);
                    break;
                case 254:  // second
                    result = baseTime.AddSeconds(forecastTime);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Always throws; conversion only runs from record to string.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Cant convert back");
        }
    }
}
