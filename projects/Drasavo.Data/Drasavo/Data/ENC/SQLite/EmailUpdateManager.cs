/*
 * Builds and consumes emailed AVCS chart updates over the ENC database exposed by an
 * AbstractSQLDBManager. On the requesting side it gathers the permitted cell names and the
 * on-board files into an AVCSUpdateRequest, serialises it to JSON and zips it for email. On the
 * serving side it compares that request with the cells' file references and zips only the files
 * the requester lacks, plus optional extra exports. On the receiving side it decrypts the returned
 * pieces, joins them and unzips the result. Every stage reports through the single OnProgress
 * event, and a per-instance flag makes sure file references are loaded once before updates are
 * built.
 */
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;


namespace Drasavo.Data.ENC.SQLite
{
    /// <summary>
    /// One instance is tied to one database manager for its whole life, because the file-reference
    /// cache flag belongs to the instance.
    /// </summary>
    public class EmailUpdateManager
    {
        /// <summary>
        /// Raised by the loops here and also handed to FileHelper and FileJoiner, so one subscriber
        /// receives progress from all of them.
        /// </summary>
        public event ProgressChangedEventHandler OnProgress;
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnProgress?.Invoke(sender, e);
        }

        /// <summary>
        /// The manager is kept in ENCSQLDBManager and every later call reads from it. No other
        /// setup is needed before calling the public methods.
        /// </summary>
        public EmailUpdateManager(AbstractSQLDBManager dbManager)
        {
            ENCSQLDBManager = dbManager;
        }

        /// <summary>
        /// Describes every AVCS cell in the database. It lists the cells with a valid permit and
        /// the on-board files that exist on disk, and adds the machine GUID and the entry
        /// assembly's version and folder.
        /// </summary>
        public AVCSUpdateRequest CreateAVCSUpdateRequest(string emailAddress, double maxEmailPacketSize, int maxEmailPacketCount)
        {
            var theRequest = new AVCSUpdateRequest
            {   SystemId = MachineInfo.MachineGUID,
                EmailAddress = emailAddress,
                MaxEmailSizeMb = maxEmailPacketSize,
                MaxEmailPacketCount = maxEmailPacketCount,
                PermittedAVCList = GetAVCSPermitedCellNames(),
                OnBoardAVCSFileList = GetOnBoardAVCSFileList(),
                VersionNumber = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                InstallPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)            
            };
            return theRequest;
        }
      

        /// <summary>
        /// Same as the other overload, but both the permitted names and the on-board files come
        /// only from the caller's list. The database is still used to look up each cell's file
        /// references.
        /// </summary>
        public AVCSUpdateRequest CreateAVCSUpdateRequest(string emailAddress, double maxEmailPacketSize, int maxEmailPacketCount, List <IS57ENC> theEncList)
        {
            var theRequest = new AVCSUpdateRequest
            {
                SystemId = MachineInfo.MachineGUID,
                EmailAddress = emailAddress,
                MaxEmailSizeMb = maxEmailPacketSize,
                MaxEmailPacketCount = maxEmailPacketCount,
                PermittedAVCList = GetENCListAsString(theEncList),
                OnBoardAVCSFileList = GetOnBoardAVCSFileList(theEncList),
                VersionNumber = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                InstallPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)
            };
            return theRequest;
        }

        /// <summary>
        /// Lists the on-board AVCS file paths that are present on disk, one entry per line, each
        /// ending with a comma. CreateAVCSUpdate splits on delims to read them back.
        /// </summary>
        private string GetOnBoardAVCSFileList()
        {
            StringBuilder theResult = new StringBuilder();
            int progressMaster = 0;
            int progressSlave = 0;
            FileHelper helper = new FileHelper(ENCSQLDBManager.FolderLookup);
            // Only on-board cells are loaded here, so the IsOnBoard check inside the loop always
            // passes for this list.
            IList<IS57ENC> encList = ENCSQLDBManager.AVCS.Where(x => x.IsOnBoard).ToList();
            foreach (var enc in encList) // onboard AVCS ENCs
            {
                progressSlave++;
                // Percent done as an integer, for example the 30th of 120 cells gives 3000 / 120 =
                // 25. An event is raised only on every 10th cell.
                progressMaster = (progressSlave * 100) / encList.Count();
                if (enc.IsOnBoard)
                {
                    if (progressSlave % 10 == 0)
                        ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format("Finding file references for {0}", enc.CellName)));

                    foreach (var fileReference in ENCSQLDBManager.GetFileReferences(enc))// get ENC file references
                    {
                        // A path is reported only when its resolved file exists, so the server
                        // never treats a missing local file as already held.
                        if (File.Exists(helper.GetFullPath(fileReference.FilePath)))
                            theResult.AppendLine(string.Format("{0},", fileReference.FilePath));
                    }
                }
            }
   
            // Returns an empty string when there are no on-board cells or none of their files
            // exist.
            return theResult.ToString().TrimEnd(",".ToCharArray());
        }

        /// <summary>
        /// Same as the parameterless version, but the caller's list may also hold cells that are
        /// not on board, so the IsOnBoard check here does filter.
        /// </summary>
        private string GetOnBoardAVCSFileList( List<IS57ENC> encList)
        {
            StringBuilder theResult = new StringBuilder();
            int progressMaster = 0;
            int progressSlave = 0;
            FileHelper helper = new FileHelper(ENCSQLDBManager.FolderLookup);

            foreach (var enc in encList) // onboard AVCS ENCs
            {
                progressSlave++;
                progressMaster = (progressSlave * 100) / encList.Count();
                if (enc.IsOnBoard)
                {
                    if (progressSlave % 10 == 0)
                        ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format("Finding file references for {0}", enc.CellName)));

                    foreach (var fileReference in ENCSQLDBManager.GetFileReferences(enc))// get ENC file references
                    {
                        if (File.Exists(helper.GetFullPath(fileReference.FilePath)))
                            theResult.AppendLine(string.Format("{0},", fileReference.FilePath));
                    }
                }
            }

            return theResult.ToString().TrimEnd(",".ToCharArray());
        }

        /// <summary>
        /// Uses every AVCS cell in the database, not only on-board ones, so the requester asks for
        /// all cells it holds a permit for.
        /// </summary>
        private string GetAVCSPermitedCellNames()
        {
            List<IS57ENC> encList = ENCSQLDBManager.AVCS.ToList();
            return GetENCListAsString(encList);            
        }

        /// <summary>
        /// A cell name is written only if its permit string is non-empty and the permit has not
        /// expired. The output is line-separated and comma-terminated, like the file lists.
        /// </summary>
        private string GetENCListAsString( List<IS57ENC> theList)
        {
            StringBuilder theResult = new StringBuilder();           
            foreach (var permittedENC in theList) // A list of cell names permitted to update
            {
                // A null Permit makes the ?. expression null, so IsNullOrEmpty is true and
                // short-circuiting means Permit.IsExpired is never read.
                if (!string.IsNullOrEmpty(permittedENC.Permit?.PermitString) && !permittedENC.Permit.IsExpired)
                    theResult.AppendLine(string.Format("{0},", permittedENC.CellName));
            }
            return theResult.ToString().TrimEnd(",".ToCharArray());
        }

        /// <summary>
        /// Writes the request as JSON to a helper-chosen file and zips that one file to the same
        /// name with a .zip extension. Returns the zip path, or an empty string if a step fails
        /// before that path is set.
        /// </summary>
        public string CreateUpdateRequestPacket (AVCSUpdateRequest req)
        {
            string json = Serialise(req);
            string result = string.Empty;
            try
            {
                FileHelper helper = new FileHelper(ENCSQLDBManager.FolderLookup);
                // The event is attached only while the file name is worked out and is detached
                // straight after, so the helper does not keep this handler.
                helper.OnProgress += this.OnProgress;
                string fileName = helper.GetUpdateRequestFileName(req.SystemId);
                helper.OnProgress -= this.OnProgress;

                // The JSON file must exist before EmailZip runs, because it is the only entry
                // placed in the zip.
                File.WriteAllText(fileName, json);
                result = Path.ChangeExtension(fileName, ".zip");

                ZipController zip = new ZipController(ENCSQLDBManager.VolumeLoader.RootFolder);
                List<string> fileLst = new List<string>();
                fileLst.Add(fileName);
                zip.EmailZip(fileLst, result);
            }
            catch (Exception ex)
            {
                 // Failures are passed to ExceptionHandler and are not rethrown. Callers must
                 // check the returned path.
                 new ExceptionHandler(ex);
            }
            return result;
        }

        /// <summary>
        /// Serving side. Every file reference of a permitted cell whose path is not in the
        /// requester's on-board list is queued, files missing from disk are dropped, the optional
        /// exports are added, and everything is zipped under the requester's system ID. The zip
        /// path is returned.
        /// </summary>
        public string CreateAVCSUpdate(AVCSUpdateRequest req, bool initialise = true)
        {
            string result = string.Empty;
            // File references must be loaded before enc.FileReferences is read below. Passing
            // false skips this, which only makes sense once an earlier call has done the loading.
            if (initialise)
                IntialiseFileReferences();


            // A set gives constant-time lookups of the on-board paths for each file reference
            // checked below.
            HashSet<string> onboardFile = new HashSet<string>();
            string[] onBoardArr = req.OnBoardAVCSFileList.Split(delims, StringSplitOptions.RemoveEmptyEntries);
            foreach (var assetString in onBoardArr)
                onboardFile.Add(assetString);

            // Empty entries that the comma-then-newline format produces are dropped by
            // RemoveEmptyEntries.
            string[] encArr = req.PermittedAVCList.Split(delims, StringSplitOptions.RemoveEmptyEntries);
            Queue<IENCFileReference> updateQ = new Queue<IENCFileReference>();
            var ignoreList = new List<IENCFileReference>();

            int progressMaster = 0;
            int progressSlave = 0;
            int validFileCount = 0;
            int ignoredFileCount = 0;
            foreach (string encName in encArr)
            {
                progressSlave++;
                progressMaster = (progressSlave * 100) / encArr.Count();
                try
                {
                    IS57ENC enc = ENCSQLDBManager.GetAVCSByName(encName);
                    // An unknown cell throws into the catch below, so it is logged with the
                    // requester and cell name and the loop goes on with the next cell.
                    if (enc == null)
                        throw new Exception(string.Format("** Missing ENC Cell in CreateAVCSUpdate() ** Requester: {0}, ENC NULL for CellName: {1}", req.EmailAddress, encName));

                    if (progressSlave % 10 == 0)                        
                        ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format("Preparing updates for  {0}", enc.CellName)));

                    foreach (var fileReference in enc.FileReferences)
                    {
                        // Paths are compared exactly as stored, so the requester's list must use
                        // the same relative FilePath form as the database.
                        if (!onboardFile.Contains(fileReference.FilePath))
                        {
                            updateQ.Enqueue(fileReference);
                            // Only a cell's base file, for example "AB123456.000" for cell
                            // AB123456, is counted. Update files are queued but not counted.
                            if (fileReference.FileName.Contains(string.Format("{0}.000", encName)))
                                validFileCount++;
                        }
                        else
                        {
                            ignoreList.Add(fileReference);
                            if (fileReference.FileName.Contains(string.Format("{0}.000", encName)))
                                ignoredFileCount++;
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    // One bad cell never stops the whole update. It is only logged.
                    new ExceptionHandler(ex, " CellName: " + encName);
                }
            }

            FileHelper helper = new FileHelper(ENCSQLDBManager.FolderLookup);
            List<IENCFileReference> fileList = new List<IENCFileReference>();
            long totalByteSize = 0;
            progressSlave = 0;
            progressMaster = 0;
            // Drains the queue and keeps only references whose file exists on disk. Only those
            // reach the zip.
            while (updateQ.Count > 0)
            {
                progressSlave++;
                progressMaster = (progressSlave * 100) / updateQ.Count();
                IENCFileReference f = updateQ.Dequeue();
                FileInfo fileInfo = new FileInfo(helper.GetFullPath(f.FilePath));
                if (fileInfo.Exists)
                {
                    fileList.Add(f);
                    totalByteSize += fileInfo.Length;
                    ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format("Packing {0}", f.FileName)));
                }
            }


            ///////////// Other files /////////////
            List<string> otherFiles = new List<string>();
            // Each flag in the request adds its own export file to the extra files, which are
            // zipped next to the chart files.
            if (req.IncludeNavWarnigs)
                helper.AddNavWarningExport(otherFiles);

            if (req.IncludePiracy)
                helper.AddPiracyExport(otherFiles);

            if (req.IncludeDrillingRigs)
                helper.AddRigMovementExport(otherFiles);

            if (req.IncludeWeather)
                helper.AddWeatherExport(otherFiles, req.WeatherFileName);


            // The products file and the AIO products text are added whenever the helper returns a
            // path, whatever the request flags are.
            string productFile = helper.CreateProductsFile();
            if (!string.IsNullOrWhiteSpace(productFile))
                otherFiles.Add(productFile);


            string onlineCatalog = helper.GetAioProductsTxtPath();
            if (!string.IsNullOrEmpty(onlineCatalog))
                otherFiles.Add(onlineCatalog);
            if(req.includePRIRORIOCatalogues)
                helper.AddBELRITIACatalogueExport(otherFiles);

            // The permits export for the requesting system is always added last among the extra
            // files.
            helper.AddPermitsExport(req.SystemId, otherFiles);            
            /////////////////////////////////////////


            result = CreateUpdateExchangeSetZip(helper, req.SystemId, fileList, otherFiles);
            return result;
        }

        /// <summary>
        /// Builds an update for a comma- or line-separated list of cell names, with no on-board
        /// comparison, so every existing file of each listed cell is packed. Unknown names are
        /// skipped without logging.
        /// </summary>
        public string CreateAVCSUpdate(string cellList)
        {
            string result = string.Empty;
            IntialiseFileReferences();


            // Takes the same separators as the request lists, for example "AB1,AB2\r\nAB3" gives
            // three names.
            string[] encArr = cellList.Split(delims, StringSplitOptions.RemoveEmptyEntries);
            Queue<IENCFileReference> updateQ = new Queue<IENCFileReference>();
            var ignoreList = new List<IENCFileReference>();

            int progressMaster = 0;
            int progressSlave = 0;
            int validFileCount = 0;
            foreach (string encName in encArr)
            {
                progressSlave++;
                progressMaster = (progressSlave * 100) / encArr.Count();
                try
                {
                    IS57ENC enc = ENCSQLDBManager.GetAVCSByName(encName);
                    // A missing cell is skipped quietly, unlike the request overload, which logs
                    // it as an error.
                    if (enc == null)
                        continue;
                    if (progressSlave % 10 == 0)
                        ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format("Preparing updates for  {0}", enc.CellName)));

                    foreach (var fileReference in enc.FileReferences)
                    {
                        updateQ.Enqueue(fileReference);
                        if (fileReference.FileName.Contains(string.Format("{0}.000", encName)))
                            validFileCount++;
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, " CellName: " + encName); ;
                }
            }

            FileHelper helper = new FileHelper(ENCSQLDBManager.FolderLookup);
            List<IENCFileReference> fileList = new List<IENCFileReference>();
            long totalByteSize = 0;
            progressSlave = 0;
            progressMaster = 0;
            while (updateQ.Count > 0)
            {
                progressSlave++;
                progressMaster = (progressSlave * 100) / updateQ.Count();
                IENCFileReference f = updateQ.Dequeue();
                FileInfo fileInfo = new FileInfo(helper.GetFullPath(f.FilePath));
                if (fileInfo.Exists)
                {
                    fileList.Add(f);
                    totalByteSize += fileInfo.Length;
                    ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format("Packing {0}", f.FileName)));
                }
            }


            ///////////// Other files /////////////
            List<string> otherFiles = new List<string>();
            string productFile = helper.CreateProductsFile();
            if (!string.IsNullOrWhiteSpace(productFile))
                otherFiles.Add(productFile);
            /////////////////////////////////////////

            if (fileList.Count > 0)
                result = CreateUpdateExchangeSetZip(helper, fileList, otherFiles);

            // Stays empty when none of the cells had a file on disk, because no zip is built in
            // that case.
            return result;
        }

        /// <summary>
        /// Receiving side. It decrypts all encrypted pieces that share the given file's prefix,
        /// joins them starting from the first decrypted piece ending in ".1", and unzips the joined
        /// file into its own folder. It returns the joined file's path, or an empty string if no
        /// such piece was produced.
        /// </summary>
        public string UnpackUpdate(string encryptedFileName)
        {
            string result = string.Empty;
            FileJoiner joiner = new FileJoiner();
            joiner.OnProgress += this.OnProgress;

            string directory = Path.GetDirectoryName(encryptedFileName);            
            // The decrypted files are written by RijndaelSimple, and only the first piece's name
            // comes back here. FileJoiner uses that name to find the rest.
            string zipFileName = Decrypt(directory, encryptedFileName);
            if(!string.IsNullOrWhiteSpace(zipFileName))
            {
                try
                {
                    result = joiner.JoinFile(zipFileName);
                }
                catch (Exception x)
                {
                    // A join failure is rethrown with only its message and a hint added. The
                    // original exception is not attached.
                    throw new Exception(string.Format( "{0}Please verify that the files are from the same update response", x.Message));
                }
                
                if (!string.IsNullOrWhiteSpace(result))
                {
                    // The contents land next to the joined file, for example a joined file at
                    // D:\in\pack gives the folder D:\in.
                    string unzipPath = Path.GetDirectoryName(result);

                    ZipController.UnzipOnly(result, unzipPath);
                }
            }            
            joiner.OnProgress -= this.OnProgress;
            return result;
        }

        /// <summary>
        /// The file name must contain ".zip". Otherwise IndexOf returns -1 and Substring throws.
        /// </summary>
        public string Decrypt (string directory, string encryptedFileName)
        { 
            FileInfo fileInfo = new FileInfo(encryptedFileName);
            int pos = fileInfo.Name.IndexOf(".zip", StringComparison.OrdinalIgnoreCase);
            // The part before ".zip" forms the search prefix, for example "Pack.zip_Encrypted.1"
            // gives "Pack" and the pattern "Pack*Encrypted.*".
            string zipFileName = fileInfo.Name.Substring(0, pos);
            string lookup = string.Format ("{0}*Encrypted.*", zipFileName);
            // Only the given folder is searched, not its subfolders.
            string[] encrytedFileList = Directory.GetFiles(directory, lookup);
            List<string> zipFiles = new List<string>();

            int progressMaster = 0;
            int progressSlave = 0;
            foreach (var f in encrytedFileList)
            {
                progressSlave++;
                progressMaster = (progressSlave * 100) / encrytedFileList.Count();
                ProgressChanged(this, new ProgressChangedEventArgs(progressMaster, string.Format ("Decrypting {0}",f)));
                try
                {
                    // A piece that fails to decrypt is logged and left out. The rest are still
                    // decrypted.
                    string zipFile = RijndaelSimple.DecryptFile(f);
                    zipFiles.Add(zipFile);
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
            // Returns null when no decrypted piece name ends in ".1", and UnpackUpdate then
            // returns an empty string.
            return zipFiles.Where(f => f.EndsWith(".1")).FirstOrDefault();
        }
        

        /// <summary>
        /// Turns the chart file references into FileInfo entries and adds the generated Cat31
        /// catalogue, the AVCS and AIO readme and catalogue files, the serial file and the IHO
        /// header files. It then appends the extra files and zips everything under the system ID.
        /// </summary>
        private string CreateUpdateExchangeSetZip(FileHelper fileHelper, string systemID, List<IENCFileReference> fileReferences, List<string> otherFiles = null)
        {

            string zipName = string.Empty;

            ZipController zip = new ZipController(ENCSQLDBManager.VolumeLoader.RootFolder);
            // Helper progress such as catalogue creation is passed on while the zip contents are
            // gathered. The handler is detached after the try block.
            fileHelper.OnProgress += this.OnProgress;
            List<FileInfo> theFiles = new List<FileInfo>();
            try
            {
                foreach (var o in fileReferences)
                {
                    FileInfo fInfo = new FileInfo(fileHelper.GetFullPath(o.FilePath));
                    theFiles.Add(fInfo);
                }

                // The catalogue is generated from exactly the references being sent, so it lists
                // only what the zip contains.
                string cat31Path = fileHelper.CreateCat31(fileReferences);
                if (!string.IsNullOrWhiteSpace(cat31Path))
                    theFiles.Add(new FileInfo(cat31Path));

                // Readme paths that do not exist on disk are skipped.
                var avcsReadMeLocs = fileHelper.GetAvcsReadMePath();
                foreach(var avcsReadMeLoc in avcsReadMeLocs)
                {
                    if (File.Exists(avcsReadMeLoc))
                        theFiles.Add(new FileInfo(avcsReadMeLoc));
                }

                string aio_ReadmePath = Path.Combine(fileHelper.GetAioYearWeekPath(), "README.TXT");
                if (!string.IsNullOrEmpty(aio_ReadmePath))
                    theFiles.Add(new FileInfo(aio_ReadmePath));

                string aio_catPath = Path.Combine(fileHelper.GetAioYearWeekPath(), "CATALOG.031");
                if (!string.IsNullOrEmpty(aio_catPath))
                    theFiles.Add(new FileInfo(aio_catPath));

                // Distinct cells behind the references. Null ENC links are ignored.
                var encList = fileReferences.Select(e => e.ENC).Distinct().Where(enc => enc != null);
                var theEnc = encList.FirstOrDefault();
                IENCProduct productId = theEnc != null ? theEnc.Product : new SQLDB.ProductType(0, "AVCS");

                string encLocsPath = fileHelper.GetSerialENCPath();
                if (!string.IsNullOrWhiteSpace(encLocsPath))
                    theFiles.Add(new FileInfo(encLocsPath));

                // The AIO serial file is added only when cell GB800001 is among the files sent,
                // and only if it exists.
                if(encList.Where(x=>x.CellName == "GB800001").FirstOrDefault() != null)
                { 
                    string aioSerialPath = fileHelper.GetSerialAIOPath();
                    if (File.Exists(aioSerialPath))
                        theFiles.Add(new FileInfo(aioSerialPath));
                }


                // The helper appends these entries straight into theFiles.
                fileHelper.AddIHOHeaderFiles(theFiles);
            }
            catch (Exception ex)
            {
                 new ExceptionHandler(ex);
            }
            // Runs after the catch, so the handler is detached even when gathering fails partway.
            fileHelper.OnProgress -= this.OnProgress;

            // Extra files are added outside the try, so they are zipped even if the chart
            // gathering above failed.
            if (otherFiles != null)
            {
                foreach (string path in otherFiles)
                {
                    FileInfo fInfo = new FileInfo(path);
                    theFiles.Add(fInfo);

                }
            }
            // The zip name is built from the requester's system ID.
            zipName = fileHelper.GetUpdateFileZipName(systemID);

            zip.EmailZip(theFiles, zipName);
            return zipName;
        }

        /// <summary>
        /// Cell-list variant with a smaller set: the chart files, the Cat31 catalogue and the
        /// serial file, then the extra files. No readme, AIO or IHO files are added.
        /// </summary>
        private string CreateUpdateExchangeSetZip(FileHelper fileHelper, List<IENCFileReference> fileReferences, List<string> otherFiles = null)
        {            
            string zipName = string.Empty;

            ZipController zip = new ZipController(ENCSQLDBManager.VolumeLoader.RootFolder);
            fileHelper.OnProgress += this.OnProgress;
            List<FileInfo> theFiles = new List<FileInfo>();
            try
            {
                foreach (var o in fileReferences)
                {
                    FileInfo fInfo = new FileInfo(fileHelper.GetFullPath(o.FilePath));
                    theFiles.Add(fInfo);

                }

                string cat31Path = fileHelper.CreateCat31(fileReferences);
                if (!string.IsNullOrWhiteSpace(cat31Path))
                    theFiles.Add(new FileInfo(cat31Path));

                string encLocsPath = fileHelper.GetSerialENCPath();
                if (!string.IsNullOrWhiteSpace(encLocsPath))
                    theFiles.Add(new FileInfo(encLocsPath));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            fileHelper.OnProgress -= this.OnProgress;            

            if (otherFiles != null)
            {
                foreach (string path in otherFiles)
                {
                    FileInfo fInfo = new FileInfo(path);
                    theFiles.Add(fInfo);

                }
            }
            // An empty system ID is passed because no requester is linked to a plain cell list.
            zipName = fileHelper.GetUpdateFileZipName("");

            zip.EmailZip(theFiles, zipName);
            return zipName;
        }

        /// <summary>
        /// Set once by the constructor. Every query and folder lookup in this class goes through
        /// it.
        /// </summary>
        public AbstractSQLDBManager ENCSQLDBManager { get; private set; }        
        /// <summary>
        /// Set once the AVCS file references have been loaded through IntialiseFileReferences.
        /// Cleared by ForceRebuildFileReferences.
        /// </summary>
        private bool isInitalised = false;


        /// <summary>
        /// Calls GetFileReferences for every AVCS cell once per instance, discarding the results,
        /// before updates read enc.FileReferences. Later calls return at once until the flag is
        /// cleared.
        /// </summary>
        private void IntialiseFileReferences()
        {
            if (!isInitalised)
            {
                int progMaster = 0;
                int encCount = ENCSQLDBManager.AVCS.Count();
                int encProgress = 0;
                foreach (var enc in ENCSQLDBManager.AVCS)                    
                {
                    encProgress++;
                    // Progress here is reported only on every 100th cell, for example the 200th of
                    // 800 cells gives 25.
                    progMaster = (encProgress * 100) / encCount;
                    if(encProgress %100 == 0)
                        ProgressChanged(this, new ProgressChangedEventArgs(progMaster, string.Format("Initialising file references {0}", enc.CellName)));

                    ENCSQLDBManager.GetFileReferences(enc);
                }
                // Set only after the whole loop. An exception partway leaves it false, so the next
                // call starts again.
                isInitalised = true;
            }
        }

        /// <summary>
        /// Only clears the flag. The reload happens on the next CreateAVCSUpdate that initialises.
        /// </summary>
        public void ForceRebuildFileReferences()
        {
            isInitalised = false;
        }

        /// <summary>
        /// Returns null when the JSON cannot be parsed. The error is logged and not rethrown.
        /// </summary>
        public AVCSUpdateRequest DeSerialise(string json)
        {
            //deserilise json into AVCSUpdateReqeuest
            AVCSUpdateRequest result = null;
            try
            {
                result = JsonConvert.DeserializeObject<AVCSUpdateRequest>(json);
            }
            catch (Exception ex)
            {                
                new ExceptionHandler(ex);
            }
            return result;
        }
    
        /// <summary>
        /// Uses Json.NET default settings, which DeSerialise matches when reading requests back.
        /// </summary>
        public string Serialise(AVCSUpdateRequest req)
        {            
            return JsonConvert.SerializeObject(req);
        }

        /// <summary>
        /// Round-trips a request through Json.NET, so a test can compare the copy with the original
        /// field by field.
        /// </summary>
        public static class Tester
        {
            public static AVCSUpdateRequest TestSerialsiation(AVCSUpdateRequest req)
            {
                var json = JsonConvert.SerializeObject(req);
                return JsonConvert.DeserializeObject<AVCSUpdateRequest>(json);
            }
        }

        /// <summary>
        /// AppendLine ends each list entry with a comma followed by the line terminator, so all
        /// three characters must split. Empty pieces between them are removed by
        /// RemoveEmptyEntries.
        /// </summary>
        private char [] delims = ",\r\n".ToCharArray();
    }
}
