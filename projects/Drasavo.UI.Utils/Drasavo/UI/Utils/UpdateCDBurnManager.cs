/*
 * Gathers chart product files and writes them to an optical disc through the IMAPI2 COM
 * interfaces. With the product-based constructor, GetVoyageFileList collects PRODUCTS.TXT,
 * catalog, readme and per-cell reference files, generates CATALOG.031 and, if missing, SERIAL.ENC,
 * and returns them keyed by full path. BuildMediaFileSys then turns that map into the MediaItems
 * list of directory and file items. DoBurn picks a recorder, builds a Joliet/ISO9660 image from
 * MediaItems in CreateMediaFileSystem and writes it, passing progress through the shared burnData
 * record and ReportProgress. With the root-directory constructor, MediaItems is filled by hand
 * through AddDirectory and AddFile instead, and cancellation is read from the BackgroundWorker at
 * each stage.
 */
using IMAPI2.MediaItem;
using IMAPI2.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.S57;
using Drasavo.Data.General;

namespace Drasavo.UI.Utils
{
    /// <summary>
    /// Burn state lives in fields (mediaItems, volumeLabel, burnData, isBurning) that the
    /// list-building, image-building and writing stages read and change in turn, so these stages
    /// depend on running in that order on one instance.
    /// </summary>
    public class UpdateCDBurnManager
    {

        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Raises ProgressChanged on the calling thread; the burn timer's BurnStatus calls this
        /// from a thread-pool thread, without going through the BackgroundWorker.
        /// </summary>
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, args);
            }
        }
        #region Properties
        /// <summary>
        /// Set at the start of DoBurn, and a DoBurn call made while it is true does nothing; only
        /// the RunWorkerCompleted handler below clears it.
        /// </summary>
        private bool isBurning = false;
        public IENCProduct ProductType { get; private set; }
        public string ProductPath
        {
            get
            {
                // Works only with the constructor that takes a database manager, since the other
                // leaves dbManager null; a VolumeLoader that is not a FolderLookUp fails this
                // cast. Every file-name property and voyage method builds on this folder.
                return ((FolderLookUp)dbManager.VolumeLoader).GetProductFolder((ProductTypeEnum)this.ProductType.ID);
            }
        }

        /// <summary>
        /// DoBurn sets both to true: closing makes the format object finalize the disc so no later
        /// session can be appended, and ejecting opens the tray after the write.
        /// </summary>
        private bool closeMedia = false;
        private bool ejectMedia = false;

        private string volumeLabel;
        private BackgroundWorker backgroundWorker;
        private List<IMediaItem> mediaItems;
        private IENCSQLDBManager dbManager;

        /// <summary>
        /// Progress record shared by the image and write stages; its statusMessage is the text sent
        /// with each progress report.
        /// </summary>
        private BurnData burnData = new BurnData();

        private string volumeLabelDefault = string.Empty;
        public System.IO.DriveInfo SelectedDrive { get; set; }
        /// <summary>
        /// Base folder handed to each DirectoryItem made by AddDirectory; only the second
        /// constructor sets it.
        /// </summary>
        private string rootDir;
        #endregion
        #region Constructors

        #region Create Voyage
        /// <summary>
        /// Product-based setup: every file path is derived from the product folder looked up
        /// through dbManager. The default label is the current year, short month name and day
        /// joined by underscores.
        /// </summary>
        public UpdateCDBurnManager(IENCSQLDBManager dbManager, IENCProduct pt, BackgroundWorker backgroundWorker)
        {
            this.dbManager = dbManager;
            this.backgroundWorker = backgroundWorker;
            this.ProductType = pt;
            volumeLabelDefault = System.DateTime.Now.Year.ToString() + "_" + DateTime.Now.ToString("MMM") + "_" + DateTime.Now.Day.ToString();
            mediaItems = new List<IMediaItem>();
        }
        #endregion
        #region Create Media From Files
        /// <summary>
        /// Manual setup: with no database manager or product, ProductPath and the voyage methods
        /// cannot be used, and items come from AddDirectory and AddFile.
        /// </summary>
        public UpdateCDBurnManager(string rootDir, BackgroundWorker backgroundWorker)
        {
            this.backgroundWorker = backgroundWorker;
            this.rootDir = rootDir;
            mediaItems = new List<IMediaItem>();
        }

        #endregion
        #endregion
        #region Public Methods


        /// <summary>
        /// File name for updated catalog 031, defaults to inside Product->ENC_ROOT.
        /// </summary>
        public string Cat31FileName
        {
            get
            {
                // CreateCat31 writes this file and GetVoyageFileList adds it to the burn list.
                return System.IO.Path.Combine(this.ProductPath, "ENC_ROOT", "CATALOG.031");
            }
        }

        /// <summary>
        /// File name for the SERIAL.ENC file.
        /// </summary>
        public string SerialENCFileName
        {
            get { return System.IO.Path.Combine(this.ProductPath, "SERIAL.ENC"); }
        }

        /// <summary>
        /// Target of CreateCDInfoFile.
        /// </summary>
        public string CDInfoFileName
        {
            get
            {
                return System.IO.Path.Combine(this.ProductPath, "INFO", "CD_INFO.TXT");
            }
        }

        /// <summary>
        /// Same location that CreateProductsFile reads, rewrites or regenerates.
        /// </summary>
        public string ProductsFileName
        {
            get
            {
                return System.IO.Path.Combine(this.ProductPath, "INFO", "PRODUCTS.TXT");
            }
        }

        public BackgroundWorker BackgroundWorker
        {
            get
            {
                return this.backgroundWorker;
            }
        }

        /// <summary>
        /// Returns the live list, so a caller's additions become part of the next image; the
        /// private BuildMediaFileSys replaces it with a new list.
        /// </summary>
        public List<IMediaItem> MediaItems
        {
            get
            {
                return this.mediaItems;
            }
        }

        /// <summary>
        /// Returns the disc recorder of the selected drive, or the last one found
        /// </summary>
        /// <returns></returns>
        public MsftDiscRecorder2 DiscRecorder
        {
            get
            {
                // Each read creates new COM recorders. They are visited in enumeration order, and
                // the loop stops at the first whose first volume path equals SelectedDrive.Name
                // (for example "E:\"); otherwise it runs to the end and the last recorder is kept.
                // Null comes back when recording is unsupported or no recorder exists, and on a
                // COM error the message is shown and whatever was assigned so far is returned.
                MsftDiscRecorder2 recorder = null;
                MsftDiscMaster2 discMaster = null;

                try
                {
                    discMaster = new MsftDiscMaster2();
                    //verify our OS support recording
                    if (discMaster.IsSupportedEnvironment)
                    {
                        //loop through available recorders
                        foreach (string uniqueRecorderId in discMaster)
                        {
                            recorder = new MsftDiscRecorder2();
                            recorder.InitializeDiscRecorder(uniqueRecorderId);
                            string strPaths = string.Empty;
                            // Only the first mount point of each recorder takes part in the drive
                            // match.
                            string path = (string)recorder.VolumePathNames.GetValue(0);
                            foreach (object o in recorder.VolumePathNames)
                            {
                                string path2 = (string)o;
                                if (!string.IsNullOrEmpty(strPaths))
                                    strPaths += ",";
                                strPaths += path;

                            }

                            if (this.SelectedDrive != null)
                            {
                                if (string.Equals(path, this.SelectedDrive.Name))
                                    break;
                            }
                        }

                    }
                    else
                        Popups.MessageBox.Show("Voyage disc writing is not compatibile with your operating system.", "Disc Error", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

                }
                catch (COMException ex)
                {
                    Popups.MessageBox.Show(ex.Message, string.Format("Error:{0} - Please install IMAPI2", ex.ErrorCode), MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                }
                finally
                {
                    //release our master recorder
                    if (discMaster != null)
                        Marshal.ReleaseComObject(discMaster);
                }
                return recorder;
            }
        }

        public void BuildMediaFileSys(System.Collections.Generic.List<IS57ENC> encList)
        {
            // Collecting the files also rewrites PRODUCTS.TXT and CATALOG.031 on disk, and may
            // create SERIAL.ENC, before the item list is rebuilt.
            System.Collections.Generic.Dictionary<string, System.IO.FileInfo> voyageFileList = GetVoyageFileList(encList);
            BuildMediaFileSys(voyageFileList);
        }

        public string VolumeLabel
        {
            // Used as the image volume name in CreateMediaFileSystem; BuildMediaFileSys overwrites
            // it with a fixed label, so a label must be set after that call to take effect.
            get
            {
                return this.volumeLabel;
            }
            set
            {
                this.volumeLabel = value;

            }
        }

        #region MediaItems
        public void AddDirectory(string directory)
        {
            // Items go into the image in the order they were added.
            DirectoryItem dir = new DirectoryItem(rootDir, directory);
            this.MediaItems.Add(dir);
        }

        public void AddFile(string filePath)
        {
            FileItem file = new FileItem(filePath);
            this.MediaItems.Add(file);
        }
        #endregion
        #endregion
        #region Private Methods
        private void BuildMediaFileSys(System.Collections.Generic.Dictionary<string, System.IO.FileInfo> fileList)
        {
            // Any items added earlier are discarded. ENC_ROOT and INFO each become one
            // DirectoryItem, and both receive the same full file list; only their subfolder lists
            // differ.
            System.Collections.Generic.List<FileInfo> updateFilesList = new List<FileInfo>(fileList.Values);
            this.mediaItems = new System.Collections.Generic.List<IMAPI2.MediaItem.IMediaItem>();
            int totalSize = fileList.Select(entry => (int)entry.Value.Length).Sum() / (1024 * 1024); //In megabytes;
            string encRootDir = "ENC_ROOT";
            string infoDir = "INFO";
            BuildDirectoryFolder(ProductPath, encRootDir, fileList, updateFilesList);
            BuildDirectoryFolder(ProductPath, infoDir, fileList, updateFilesList);
            foreach (System.IO.FileInfo fi in fileList.Values)
            {
                try
                {
                    // Case-insensitive match: only files whose folder is exactly the product
                    // folder (such as SERIAL.ENC) become top-level FileItems. Any exception for
                    // one file is swallowed so the rest are still checked.
                    if (string.Equals(this.ProductPath.ToLower(), fi.DirectoryName.ToLower()))
                    {
                        FileItem fileItem = new FileItem(fi.FullName);
                        this.MediaItems.Add(fileItem);
                    }
                }
                catch (Exception){ }
            }
            // This fixed label replaces whatever VolumeLabel held.
            this.volumeLabel = "V01X01";
        }

        private void BuildDirectoryFolder(string rootPath, string directory, System.Collections.Generic.Dictionary<string, System.IO.FileInfo> updateFiles, System.Collections.Generic.List<FileInfo> updateFilesList)
        {
            // The folder path is lowercased before it is passed on, so the directory list and the
            // DirectoryItem both work with lowercase names.
            string path = System.IO.Path.Combine(rootPath, directory);
            System.Collections.Generic.List<string> dirList = GetDirectoryList(path.ToLower(), updateFiles);
            DirectoryItem encRoot = new DirectoryItem(rootPath, path.ToLower(), updateFilesList, dirList, updateFiles.Count);
            this.MediaItems.Add(encRoot);
        }

        /// <summary>
        /// Collects, in lowercase, each folder under directoryPath that holds a file, plus its
        /// ancestors. For example, with directoryPath c:\p\enc_root and a file
        /// C:\P\ENC_ROOT\GB\1\X.000, it adds c:\p\enc_root\gb\1 and then c:\p\enc_root\gb, stopping
        /// at the root. A file lying directly in the root adds the root itself. Matching uses a
        /// substring test on the full path, and a folder already listed is not walked again because
        /// its ancestors were added with it.
        /// </summary>
        private System.Collections.Generic.List<string> GetDirectoryList(string directoryPath, System.Collections.Generic.Dictionary<string, System.IO.FileInfo> fileList)
        {
            System.Collections.Generic.List<string> dirList = new System.Collections.Generic.List<string>();

            foreach (System.IO.FileInfo info in fileList.Values)
            {
                if (info.FullName.ToLower().Contains(directoryPath) && !dirList.Contains(info.DirectoryName.ToLower()))
                {
                    dirList.Add(info.DirectoryName.ToLower());
                    AddParentDirectories(directoryPath, info.Directory.Parent, dirList);
                }
            }
            return dirList;
        }

        private void AddParentDirectories(string directoryPath, System.IO.DirectoryInfo info, System.Collections.Generic.List<string> dirList)
        {
            // The recursion ends at a null parent, at directoryPath itself (compared ignoring
            // case), at a folder outside directoryPath or at one already listed.
            if (info != null && string.Equals(info.FullName, directoryPath, StringComparison.OrdinalIgnoreCase) == false && info.FullName.ToLower().Contains(directoryPath) && !dirList.Contains(info.FullName.ToLower()))
            {
                dirList.Add(info.FullName.ToLower());
                AddParentDirectories(directoryPath, info.Parent, dirList);
            }
        }
        #endregion
        #region External Methods
        public void DoBurn(DoWorkEventArgs e)
        {
            // Results in e.Result: 0 after a write, -1 when building the image failed or was
            // cancelled, and the COM error code when setup failed. Nothing happens while isBurning
            // is set or when no recorder is found.
            if (!this.isBurning)
            {
                this.isBurning = true;
                this.closeMedia = true;
                this.ejectMedia = true;

                IDiscRecorder2 discRecorder = this.DiscRecorder;

                if (discRecorder != null)
                {
                    // The recorder from the property is used only for its id; a fresh recorder is
                    // initialized from that id below and released in finally.
                    this.burnData.uniqueRecorderId = discRecorder.ActiveDiscRecorder;

                    MsftDiscRecorder2 bfdr = null;
                    MsftDiscFormat2Data bfdf2d = null;
                    try
                    {
                        //create the IDiscFormat2Data object and set the supplied properties
                        bfdr = new MsftDiscRecorder2Class();
                        bfdr.InitializeDiscRecorder(this.burnData.uniqueRecorderId);
                        bfdf2d = new MsftDiscFormat2DataClass() { Recorder = bfdr, ClientName = "BurnMedia", ForceMediaToBeClosed = this.closeMedia };
                        //If the media is blank we will get null back.  If a pre-recorded multi-session disc is inserted we will receive
                        //one or more IStream pointers to the previous sessions.

                        object[] multisessionInterfaces = null;
                        // A disc that IMAPI judges non-blank yields its earlier sessions so the
                        // new image can import them; for a blank disc the array stays null and a
                        // fresh file system is built.
                        if (!bfdf2d.MediaHeuristicallyBlank)
                            multisessionInterfaces = bfdf2d.MultisessionInterfaces;
                        // False means cancellation or a COM error while building the image, so
                        // nothing is written.
                        if (!this.CreateMediaFileSystem(bfdr, multisessionInterfaces, out System.Runtime.InteropServices.ComTypes.IStream dataStream))
                        {
                            e.Result = -1;
                            return;
                        }
                        //wire up our event handler and poll every 250 ms.
                        bfdf2d.Update += new DiscFormat2Data_EventHandler(discFormatData_Update);
                        // First tick after 1000 ms, then every 250 ms. BurnStatus raises
                        // ProgressChanged straight from a thread-pool thread with a cycling
                        // percentage that does not follow the real write position.
                        System.Threading.Timer t = new System.Threading.Timer(new System.Threading.TimerCallback(new UpdateCDBurnManager.BurnStatus(this).UpdateUI), null, 1000, 250);
                        try
                        {
                            // Blocks until the write ends; discFormatData_Update is called during
                            // it.
                            bfdf2d.Write(dataStream);
                            e.Result = 0;
                        }
                        catch(COMException ex)
                        {
                            // A write failure is turned into progress text and handled here, so
                            // control still goes on to the eject step below.
                            var mssg = string.Format("Error burning disk. Error: {0}", ex.Message);
                            var error = new Drasavo.Data.General.ExceptionHandler(ex, mssg); //for now we need to report error.
                            ReportProgress(0, "IDiscFormat2Data.Write failed");
                        }
                        finally
                        {
                            // The image stream is released in full here, after the file-system
                            // image that produced it was already released in
                            // CreateMediaFileSystem, and the timer is stopped whether or not the
                            // write succeeded.
                            if (dataStream != null)
                                Marshal.FinalReleaseComObject(dataStream);
                            t.Dispose();
                        }

                        //auto-eject the media when the burn is done
                        if (this.ejectMedia == true)
                            bfdr.EjectMedia();
                        return;

                    }
                    catch (COMException comEx)
                    {
                        // COM errors from recorder initialization, format-object setup or the
                        // blank check end up here; e.Result carries the HRESULT.
                        var mssg = string.Format("Error burning disk. Error: {0}", comEx.Message);
                        var error = new Drasavo.Data.General.ExceptionHandler(comEx, mssg); //for now we need to report error.
                        ReportProgress(0, comEx.Message);
                        e.Result = comEx.ErrorCode;
                        return;
                    }
                    finally
                    {
                        if (bfdr != null)
                            Marshal.ReleaseComObject(bfdr);
                        if (bfdf2d != null)
                            Marshal.ReleaseComObject(bfdf2d);
                    }
                }
            }
        }


        private void discFormatData_Update([MarshalAs(UnmanagedType.IDispatch)][In] object sender, [MarshalAs(UnmanagedType.IDispatch)][In] object progress)
        {

            // IMAPI calls this during Write, and a pending cancellation is acted on here:
            // CancelWrite asks the format object to stop and the progress figures are skipped.
            bool cancel = false;
            if (this.backgroundWorker != null)
                cancel = this.backgroundWorker.CancellationPending;
            if (cancel)
            {
                ((IDiscFormat2Data)sender).CancelWrite();
                return;
            }
            var progresArg = (IDiscFormat2DataEventArgs)progress;
            // Copies the event's timing, LBA and buffer figures into burnData; the report itself
            // sends percentage 0 with the current status text.
            this.burnData.task = BURN_MEDIA_TASK.BURN_MEDIA_TASK_WRITING;
            this.burnData.elapsedTime = progresArg.ElapsedTime;
            this.burnData.remainingTime = progresArg.RemainingTime;
            this.burnData.totalTime = progresArg.TotalTime;
            this.burnData.currentAction = progresArg.CurrentAction;
            this.burnData.startLba = progresArg.StartLba;
            this.burnData.sectorCount = progresArg.SectorCount;
            this.burnData.lastReadLba = progresArg.LastReadLba;
            this.burnData.lastWrittenLba = progresArg.LastWrittenLba;
            this.burnData.totalSystemBuffer = progresArg.TotalSystemBuffer;
            this.burnData.usedSystemBuffer = progresArg.UsedSystemBuffer;
            this.burnData.freeSystemBuffer = progresArg.FreeSystemBuffer;
            ReportProgress(0, this.burnData.statusMessage);
        }

        private void backgroundBurnCDWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears the guard that DoBurn sets, allowing the next burn.
            this.isBurning = false;
        }

        private void backgroundBurnWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Passes the worker's progress on as this class's ProgressChanged event, with the
            // worker's percentage and the text taken from the shared burnData rather than from the
            // report.
            BurnData data = (BurnData)e.UserState;
            string s = string.Format("{0}", burnData.statusMessage); 
            this.NotifyProgressChanged(this, new ProgressChangedEventArgs(e.ProgressPercentage, s));
        }

        private bool CreateMediaFileSystem(IDiscRecorder2 discRecorder, object[] multisessionInterfaces, out System.Runtime.InteropServices.ComTypes.IStream dataStream)
        {
            // Builds the disc image from MediaItems in order and hands back its stream. It returns
            // false with a null stream on cancellation or on a COM error, which is shown in a
            // message box.
            MsftFileSystemImage fileSystemImage = null;
            try
            {
                //create the file system and set the properties
                fileSystemImage = new MsftFileSystemImageClass();
                // Takes file-system and size defaults from the media in the recorder, so it must
                // run before FileSystemsToCreate is overridden.
                fileSystemImage.ChooseImageDefaults(discRecorder);

                fileSystemImage.FileSystemsToCreate = FsiFileSystems.FsiFileSystemJoliet | FsiFileSystems.FsiFileSystemISO9660;
                fileSystemImage.VolumeName = this.volumeLabel;
                //lets hook up our update event handler
                fileSystemImage.Update += new DFileSystemImage_EventHandler(fileSystemImage_Update);

                if (multisessionInterfaces != null)
                {
                    //if we are adding more data to an existing disc we need to ensure that we import the previous sessions files first
                    fileSystemImage.MultisessionInterfaces = multisessionInterfaces;
                    fileSystemImage.ImportFileSystem();
                }
                IFsiDirectoryItem root = fileSystemImage.Root;
                int i = 0;
                foreach (IMediaItem mediaItem in this.MediaItems)
                {
                    i = i + 1;
                    // Percentage of items processed; for example, 4 items give 25, 50, 75 and 100.
                    // It is computed before the cancel check, so a cancelled item's value is never
                    // reported.
                    int progress = (i * 100) / this.MediaItems.Count();
                    if (this.backgroundWorker != null && this.backgroundWorker.CancellationPending)
                        break;
                    mediaItem.AddToFileSystem(root);
                    this.burnData.statusMessage = "Adding \"" + mediaItem.Path + "\" to image...";
                    this.burnData.task = BURN_MEDIA_TASK.BURN_MEDIA_TASK_FILE_SYSTEM;
                    ReportProgress(progress, this.burnData.statusMessage);
                }
                //remove event handler
                fileSystemImage.Update -= new DFileSystemImage_EventHandler(fileSystemImage_Update);
                // A cancel pending after the loop discards the image even when every item was
                // added.
                if (this.backgroundWorker != null && this.backgroundWorker.CancellationPending)
                {
                    dataStream = null;
                    return false;
                }
                //get a write only view of the image through its IStream interface
                IFileSystemImageResult result = fileSystemImage.CreateResultImage();
                // The caller takes ownership of this stream and releases it after writing.
                dataStream = result.ImageStream;

            }
            catch (COMException ex)
            {
                Popups.MessageBox.Show(ex.Message, "Create File System Error", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                dataStream = null;
                return false;
            }
            finally
            {
                if (fileSystemImage != null)
                    Marshal.ReleaseComObject(fileSystemImage);
            }
            return true;
        }
        /// <summary>
        /// Event handler for the IFileSystemImage2 update
        /// </summary> 
        private void fileSystemImage_Update([MarshalAs(UnmanagedType.IDispatch)][In] object sender, [MarshalAs(UnmanagedType.BStr)][In] string currentFile, [In] int copiedSectors, [In] int totalSectors)
        {
            // Both sector counts must be positive before dividing, so a zero total never causes a
            // division. Only the status text in burnData changes here; nothing is reported from
            // this handler.
            int progress = 0;
            if(copiedSectors > 0 && totalSectors > 0)
                progress = (copiedSectors * 100) / totalSectors;
            if (!string.IsNullOrEmpty(currentFile))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(currentFile);
                this.burnData.statusMessage = "Adding \"" + fi.Name + "\" to image...";
                this.burnData.task = BURN_MEDIA_TASK.BURN_MEDIA_TASK_FILE_SYSTEM;
            }
        }

        private void ReportProgress(int iProgress, string strMsg)
        {
            // With a BackgroundWorker, reports go through it so its ProgressChanged handlers run
            // on the worker's synchronization context; BackgroundWorker.ReportProgress throws
            // InvalidOperationException unless WorkerReportsProgress is true. Without a worker,
            // the event is raised on the calling thread.
            var handler = this.ProgressChanged;
            if (this.backgroundWorker != null)
                this.backgroundWorker.ReportProgress(iProgress, strMsg);
            else if(handler != null)
                this.ProgressChanged(this, new ProgressChangedEventArgs(iProgress, strMsg));
        }
        #endregion

        #region Voayage Update Stuff
        public System.Collections.Generic.Dictionary<string, System.IO.FileInfo> GetVoyageFileList(System.Collections.Generic.List<IS57ENC> updateList)
        {
            // Returns every file to burn, keyed by full path. It also writes CATALOG.031 and may
            // rewrite PRODUCTS.TXT or create SERIAL.ENC as side effects.
            System.Collections.Generic.List<IENCFileReference> encFilesList = new List<IENCFileReference>();
            System.Collections.Generic.List<IENCFileReference> catalogFilesList;
            string catalogPath = string.Empty;
            System.IO.FileInfo fi = null;
            System.Collections.Generic.Dictionary<string, System.IO.FileInfo> fileList = new System.Collections.Generic.Dictionary<string, System.IO.FileInfo>();
            // Must run first: it may rewrite PRODUCTS.TXT before that file is picked up, and its
            // date is used if SERIAL.ENC has to be created.
            System.DateTime currentDateTime = CreateProductsFile();
            fi = new System.IO.FileInfo(ProductsFileName);
            if (fi.Exists)
                fileList.Add(fi.FullName, fi);

            // Catalog and readme references are added unconditionally, whichever cells are
            // selected.
            System.Collections.Generic.List<IENCFileReference> catalogBaseFiles = dbManager.GetAllENCReferences(this.ProductType, "CATALOG");
            System.Collections.Generic.List<IENCFileReference> readmeFiles = dbManager.GetAllENCReferences(this.ProductType, "README");
            encFilesList.AddRange(catalogBaseFiles);
            encFilesList.AddRange(readmeFiles);
            int i = 0;
            int progress = 0;
            foreach (IS57ENC ve in updateList)
            {
                i = i + 1;
                // Up to 99 cells, every cell is reported; from 100 on, only every 10th, so with
                // 250 cells the reports come at 4%, 8% and so on.
                progress = (i * 100) / updateList.Count();
                string message = string.Format("Adding corrections for {0} to export.", ve.CellName);
                if(updateList.Count() < 100)
                {
                    ReportProgress(progress, message);
                }
                else if (i % 10 == 0)
                {
                    ReportProgress(progress, message);
                }
                // Cells whose file is missing on disk contribute no references.
                if (System.IO.File.Exists(ve.FileName))
                {
                    catalogFilesList = dbManager.GetAllENCReferences(this.ProductType, ve);
                    encFilesList.AddRange(catalogFilesList);
                }
                // Cancelling stops collection, but the catalog and file map are still built from
                // what was gathered so far.
                if (this.backgroundWorker != null && this.backgroundWorker.CancellationPending)
                    break;
            }

            string catalog031File = string.Empty;
            if (encFilesList != null)
            {
                ReportProgress(0, "Creating catalog file please wait...");
                catalog031File = this.CreateCat31(encFilesList);
            }

            foreach (IENCFileReference ve in encFilesList)
            {
                try
                {
                    // Reference paths are combined under ENC_ROOT. Dictionary.Add throws on a
                    // repeated path and the catch swallows it, so duplicate references keep one
                    // entry; references whose file is missing are skipped.
                    fi = new System.IO.FileInfo(System.IO.Path.Combine(this.ProductPath, "ENC_ROOT", ve.FilePath));
                    if (fi.Exists)
                        fileList.Add(fi.FullName, fi);
                }
                catch (Exception ex)
                {
                    ExceptionHandler eh = new ExceptionHandler(ex);
                }
            }

            if (!string.IsNullOrEmpty(catalog031File))
            {
                // The catalog is added only when no reference has already brought in the same
                // path.
                if (!fileList.Keys.Contains(catalog031File))
                    fileList.Add(catalog031File, new System.IO.FileInfo(catalog031File));
            }
            // SERIAL.ENC is created only when missing, using the PRODUCTS.TXT date; an existing
            // one is kept as it is.
            fi = new System.IO.FileInfo(SerialENCFileName);
            if (!fi.Exists)
            {
                this.CreateSerialENCFile(currentDateTime);
                fi = new System.IO.FileInfo(SerialENCFileName);
            }
            fileList.Add(fi.FullName, fi);
            return fileList;
        }

        /// <summary>
        /// This method is used to create the new catalog 031
        /// </summary>
        /// <param name="updateFiles">
        /// Used to crate the 031
        /// This should contain a list of the base and update cells needed to be shipped to the end user.
        /// Only the most recent update should be included in the list.
        /// </param>
        /// 
        /// <returns>This method returns the 031's Absolute path.</returns>
        private string CreateCat31(System.Collections.Generic.IList<IENCFileReference> updateFiles) 
        {
            string voyageName = string.Empty;
            System.IO.MemoryStream cataloigStream = new System.IO.MemoryStream();

            System.Collections.Generic.List<CatalogRecord> catList = new System.Collections.Generic.List<CatalogRecord>();
            CatalogRecord record;
            int i = 0;
            int progress = 0;
            foreach (IENCFileReference ve in updateFiles)
            {
                i = i + 1;
                // Progress on every 10th reference: of 45 references, reports come at 10, 20, 30
                // and 40 with 22%, 44%, 66% and 88%.
                if (i % 10 == 0)
                {
                    progress = (i * 100) / updateFiles.Count();
                    ReportProgress(progress, string.Format("Creating catalog file for {0} ...", ve.FileName));
                }
                bool skip = false;
                // A reference whose path contains GB800001 enters the catalog only when
                // IntegratedAIOExport is on, matching how CreateProductsFile adds or removes the
                // related PRODUCTS.TXT line.
                if (ve.FilePath.Contains("GB800001") && !AppConfig.Current.IntegratedAIOExport)
                    skip = true;
                if (!skip)
                {
                    string directoryPath = System.IO.Path.Combine(ProductPath, "ENC_ROOT");
                    record = CatalogRecord.CreateFromAbsolute(ve.FilePath, directoryPath, false);
               
                    if (ve != null)
                    {
                        // Bounds stay null where the reference has none.
                        record.Nlat = ve.NLat != null? (double)ve.NLat : null;
                        record.Slat = ve.SLat != null ? (double)ve.SLat : null;
                        record.Wlon = ve.WLong != null ? (double)ve.WLong : null;
                        record.Elon = ve.ELong != null ? (double)ve.ELong : null;
                        record.Volume = ve.Volume;
                        record.CRC = ve.CRC;
                        record.Comment = ve.Comment;
                        catList.Add(record);
                    }
                }
            }
            ReportProgress(0, "Creating catalog file stream please wait...");
            S57CatalogWriter writer = new S57CatalogWriter();
            // Attaches the handlers currently on this class, so the catalog writer's progress
            // reaches the same listeners, then detaches them after writing.
            writer.ProgressChanged += this.ProgressChanged;
            writer.WriteCatalogFile(cataloigStream, catList);
            writer.ProgressChanged -= this.ProgressChanged;
            ReportProgress(0, "Creating catalog file please wait...");
            // The memory stream is handed over here, and WriteCat31File closes it.
            string filename = this.WriteCat31File(cataloigStream);
            ReportProgress(0, "Creating catalog file complete...");
            return filename;
        }
        
        private string WriteCat31File(System.IO.Stream catalogFileStream)
        {
            // Copies the whole stream from position 0 into CATALOG.031, replacing any existing
            // file. Clearing the attributes first lets a read-only catalog be overwritten. The
            // input stream is closed even if the copy fails, and the catalog path is returned
            // either way.
            if (catalogFileStream != null & !string.IsNullOrEmpty(this.Cat31FileName))
            {
                try
                {
                    System.IO.FileInfo catFile = new System.IO.FileInfo(this.Cat31FileName);
                    if (!System.IO.Directory.Exists(catFile.DirectoryName))
                        System.IO.Directory.CreateDirectory(catFile.DirectoryName);
                    if (catFile.Exists)
                        catFile.Attributes = System.IO.FileAttributes.Normal;
                    using (System.IO.FileStream foundFileStream = new System.IO.FileStream(this.Cat31FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        catalogFileStream.Position = 0;
                        catalogFileStream.CopyTo(foundFileStream, 2048);
                        foundFileStream.Flush();
                    }
                }
                finally
                {
                    catalogFileStream.Close();
                    catalogFileStream.Dispose();
                }
            }
            return this.Cat31FileName;
        }

        private void CreateCDInfoFile()
        {
            System.IO.StreamWriter writer = null;
            // Replaces any existing file with one pipe-separated line; for a product named X it
            // reads 01|01|Update|X VAR CD information|.
            if (!string.IsNullOrEmpty(this.CDInfoFileName))
            {
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(this.CDInfoFileName);
                    if (!System.IO.Directory.Exists(fi.DirectoryName))
                        System.IO.Directory.CreateDirectory(fi.DirectoryName);
                    if (fi.Exists)
                        fi.Attributes = System.IO.FileAttributes.Normal;
                    writer = System.IO.File.CreateText(this.CDInfoFileName);
                    string CDInfo = string.Format("01|01|Update|{0} VAR CD information|", this.ProductType.Name);
                    writer.WriteLine(CDInfo);
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                    }
                }
            }
        }

        private void CreateSerialENCFile(DateTime dateTime)
        {
            // Creates the folder if needed, clears the attributes of an existing file so it can be
            // replaced, and writes SERIAL.ENC stamped with the given publication date.
            if (!string.IsNullOrEmpty(this.SerialENCFileName))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(this.SerialENCFileName);
                if (!System.IO.Directory.Exists(fi.DirectoryName))
                    System.IO.Directory.CreateDirectory(fi.DirectoryName);
                if (fi.Exists)
                    fi.Attributes = System.IO.FileAttributes.Normal;
                Drasavo.Data.ENC.SerialENC serialEnc = new Drasavo.Data.ENC.SerialENC(this.ProductType){PublicationDate = dateTime};
                serialEnc.WriteSerialENC(SerialENCFileName);
            }
        }

        public System.DateTime CreateProductsFile() 
        {
            // Reads PRODUCTS.TXT for its date and brings its GB8 entry in line with the export
            // mode before the file is burned. Any failure is passed to ExceptionHandler and leaves
            // the file as it was.
            string productsFileName = System.IO.Path.Combine(System.IO.Path.Combine(this.ProductPath, "INFO"), "PRODUCTS.TXT");
            ProductsFile file = new ProductsFile();
            if (System.IO.File.Exists(productsFileName))
            {
                try
                {
                    file.Load(productsFileName); //Just to get the publish date.

                    var fileLines = System.IO.File.ReadAllLines(productsFileName).ToList();

                    var gb8File = file.Products.Where(p => p.CellName.StartsWith("GB8")).FirstOrDefault();
                    
                    if (AppConfig.Current.IntegratedAIOExport) //if in AIO, insert GB800001 from the integrated products file if it does not exist.
                    {
                        if (gb8File == null)
                        {
                            // The integrated products file is looked up in a folder named after
                            // the year and week of this file's date.
                            int week = TimeFunctions.GetWeek(file.DATE);
                            int year = file.DATE.Year;
                            string integratedInfoFile = System.IO.Path.Combine(this.ProductPath, "AIO", year.ToString(), week.ToString(), "PRODUCTS.TXT");
                            if (System.IO.File.Exists(integratedInfoFile))
                            {
                                ProductsFile integratedFile = new ProductsFile();
                                integratedFile.Load(integratedInfoFile); //Just to get the publish date.
                                gb8File = integratedFile.Products.Where(p => p.CellName.StartsWith("GB8")).FirstOrDefault();
                                // Inserted before the last line, so the last line stays last: in a
                                // 10-line file the new line becomes index 9. If the integrated
                                // file has no GB8 entry, or the file is empty, the exception is
                                // caught below and nothing is written.
                                var lastIndex = fileLines.Count - 1;
                                    fileLines.Insert(lastIndex, gb8File.EncodeEN());

                                System.IO.File.WriteAllLines(productsFileName, fileLines.ToArray());
                            }
                        }
                    }
                    else //if not in AIO, delete GB800001 section if exist.
                    {
                        if (gb8File != null)
                        {
                            // Removes only the first line containing GB800001; if no line matches,
                            // the exception is caught below and the file is left unchanged.
                            var gb800001 = fileLines.Where(x => x.Contains("GB800001")).FirstOrDefault().ToString();
                            fileLines.Remove(gb800001);
                            System.IO.File.WriteAllLines(productsFileName, fileLines.ToArray());
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler h = new ExceptionHandler(ex);
                }
            }
            // When PRODUCTS.TXT is missing, the DATE of a new, unloaded ProductsFile comes back.
            return file.DATE;
        }

        private void CreateProductsFile(System.Collections.Generic.IList<IS57ENC> encs)
        {
            // Writes a fresh PRODUCTS.TXT: a :DATE line with the current time as yyyyMMdd
            // HH:mm:ss, then :VERSION 1, :CONTENT PARTIAL and :ENC, then one encoded line per
            // cell.
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(this.ProductsFileName);
                if (!System.IO.Directory.Exists(fi.DirectoryName))
                    System.IO.Directory.CreateDirectory(fi.DirectoryName);
                if (fi.Exists)
                    fi.Attributes = System.IO.FileAttributes.Normal;
                using (System.IO.Stream outStream = System.IO.File.Open(this.ProductsFileName, System.IO.FileMode.Create))
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(outStream))
                    {
                        System.DateTime currentDateTime = System.DateTime.Now;
                        sw.WriteLine(":DATE " + currentDateTime.ToString("yyyyMMdd HH:mm:ss"));
                        sw.WriteLine(":VERSION 1\r\n:CONTENT PARTIAL\r\n:ENC");
                        foreach (IS57ENC enc in encs)
                        {
                            // Each of these nullable values must be set; a missing one makes
                            // .Value throw, the catch below swallows it, and the file keeps only
                            // the lines written before that cell.
                            Drasavo.Data.ENC.Product publishedCell = new Drasavo.Data.ENC.Product()
                            {
                                CellName = enc.CellName,
                                BaseCellEdition = enc.Edition.Value,
                                BaseCellIssueDate = enc.IssueDate.Value,
                                LatestUpdateNumber = enc.LastUpdateNumber.Value,
                                LatestUpdateIssueDate = enc.LastUpdateDate.Value,
                                ELong = (double)enc.ELong.Value,
                                NLat = (double)enc.NLat.Value,
                                SLat = (double)enc.SLat.Value,
                                WLong = (double)enc.WLong.Value
                            };
                            string line = publishedCell.EncodeEN();
                            sw.WriteLine(line);
                        }
                        outStream.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler h = new ExceptionHandler(ex);
            }
        }
        #endregion

        #region BurnStatus
        /// <summary>
        /// Timer target for DoBurn: count runs 1, 2 … 99, then 0, and starts over, giving a
        /// repeating percentage that only shows the burn is still running.
        /// </summary>
        private class BurnStatus
        {
            public BurnStatus(UpdateCDBurnManager updateManager)
            {
                this.updateManager = updateManager;
            }
            private UpdateCDBurnManager updateManager;
            private int count = 0;
            public void UpdateUI(object state)
            {
                this.count++;
                if (this.count == 100)
                {
                    this.count = 0;
                }
                this.updateManager.NotifyProgressChanged(this, new ProgressChangedEventArgs(this.count, "Burning Media this may take some time..."));
            }
        }
        #endregion
    }
}
