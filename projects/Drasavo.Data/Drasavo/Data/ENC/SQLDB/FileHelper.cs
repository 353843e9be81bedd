/*
 * Resolves and prepares the folders and files used to build chart data exchange sets and update
 * exports, all beneath the root that an IFolderLookup supplies. CreateProductsFile reads
 * INFO\PRODUCTS.TXT and stores its date in ExchangesetDateTime. CreateSerialENCFile,
 * GetAvcsReadMePath and GetAioYearWeekPath then read that date, so CreateProductsFile should run
 * before them. CreateCat31 turns a list of file references into catalogue records and has
 * S57CatalogWriter encode them into memory; WriteCat31File then copies that stream to
 * ENC_ROOT\CATALOG.031, and progress is forwarded through OnProgress. The Add...Export methods
 * append extra files to a caller's list, and many methods pass failures to ExceptionHandler
 * instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using Drasavo.Data.General;
using Drasavo.Data.S57;
using Drasavo.Data.ENC.OEMProcesses;

namespace Drasavo.Data.ENC.SQLDB
{
    public class FileHelper
    {
        /// <summary>
        /// The lookup supplies the root and product folders that the other members build their
        /// paths from.
        /// </summary>
        public FileHelper(IFolderLookup folderlookup)
        {
            this.FolderLookup = folderlookup;
        }
        /// <summary>
        /// Occurs when progress  is changed.
        /// </summary>
        public event ProgressChangedEventHandler OnProgress;

        /// <summary>
        /// Formats and raises the ProgressChanged event.
        /// </summary>
        /// <param name="e">
        /// Information about the progress is changed.
        /// </param>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            var progressChanged = OnProgress;
            if (progressChanged != null)
            {
                progressChanged(sender, e);
            }
        }

        public IFolderLookup FolderLookup { get; private set; }

        public string ExportFolder
        {
            get
            {
                // Each read of this property creates Root\Export if it is missing. If creation
                // fails, the error goes to ExceptionHandler and the path is still returned, so a
                // caller may get a folder that does not exist.
                string exportPath = Path.Combine(FolderLookup.RootFolder, "Export");
                try
                {
                    if (!Directory.Exists(exportPath))
                        Directory.CreateDirectory(exportPath);

                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
                return exportPath;
            }
        }



        /// <summary>
        /// Creates Export\&lt;systemID&gt; on demand and names the file with the system ID followed
        /// by the UTC time to the second, so two calls for one system within the same second give
        /// the same name.
        /// </summary>
        public string GetUpdateRequestFileName(string systemID)
        {
            string destinationPath = Path.Combine(ExportFolder, systemID);
            try
            {
                if (!Directory.Exists(destinationPath))
                    Directory.CreateDirectory(destinationPath);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            // Example: system "ABC" at 2024-03-05 14:07:09 UTC gives
            // QuameroDataUpdateABC20240305140709.sur in Export\ABC.
            return Path.Combine(destinationPath, string.Format("QuameroDataUpdate{0}{1}.sur", systemID, date));
        }

        /// <summary>
        /// Uses the same folder and naming as GetUpdateRequestFileName but with a .zip extension.
        /// Each call reads the clock separately, so the two names share a timestamp only if both
        /// are produced within the same second.
        /// </summary>
        public string GetUpdateFileZipName(string systemID)
        {
            string destinationPath = Path.Combine(ExportFolder, systemID);
            try
            {
                if (!Directory.Exists(destinationPath))
                    Directory.CreateDirectory(destinationPath);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            return Path.Combine(destinationPath, string.Format("QuameroDataUpdate{0}{1}.zip", systemID, date));
        }


        /// <summary>
        /// Returns the folder that holds a cell's base file under volumePath\ENC_ROOT, or an empty
        /// string when encEntity is null.
        /// </summary>
        public string GetBaseFolderName(IS57ENC encEntity, string volumePath)
        {
            string searchFolderPath = string.Empty;

            if (encEntity != null)
            {
                // Without a stored base file reference, the path is rebuilt from the cell with the
                // update folder fixed at 0. For cell GB123456 at edition 3 the result is
                // volumePath\ENC_ROOT\GB\GB123456\3\0. CellName must have at least two characters
                // for Substring.
                if (string.IsNullOrEmpty(encEntity.BaseCellFileReference))
                {
                    string startFolder = encEntity.CellName.Substring(0, 2);
                    string nextCellFolder = encEntity.CellName;
                    string editionFolder = encEntity.Edition.ToString();
                    string updateFolder = 0.ToString();
                    searchFolderPath = Path.Combine(new[] { volumePath, "ENC_ROOT", startFolder, nextCellFolder, editionFolder, updateFolder });

                }
                else
                {
                    // With a reference, it is combined under ENC_ROOT and only its directory part
                    // is returned. If the reference is an absolute path, Path.Combine returns it
                    // unchanged.
                    searchFolderPath = Path.GetDirectoryName(Path.Combine(volumePath, "ENC_ROOT", encEntity.BaseCellFileReference));
                }
            }
            return searchFolderPath;
        }


        /// <summary>
        /// Builds CATALOG.031 for the given files and returns its path. The list passed in is
        /// modified, because missing CATALOG.031 and README.TXT entries are appended to it.
        /// </summary>
        public string CreateCat31(IList<IENCFileReference> updateFiles)
        {
            string file = string.Empty;
            MemoryStream memoryStream = new MemoryStream();
            List<CatalogRecord> listOfCatRecords = new List<CatalogRecord>();
            CatalogRecord catalogueRecord;

            int currentProgress = 0;
            int progress = 0;
            string status = string.Empty;
            // Matching by file name ignores case, so an existing entry in any casing stops a
            // second CATALOG.031 entry being added. The added entry is tagged AVCS, so its folder
            // resolves to the AVCS folder.
            var readMeFile = updateFiles.FirstOrDefault(f => string.Equals(f.FileName, "CATALOG.031", StringComparison.OrdinalIgnoreCase));
            if (readMeFile == null)
            {
                ENCFileReference file1 = new ENCFileReference();
                file1.ProductType = new ProductType((int)ProductTypeEnum.AVCS, "AVCS");
                file1.FileName = "CATALOG.031";
                file1.FilePath = "CATALOG.031";
                file1.Volume = "M01X02";
                updateFiles.Add(file1);

            }
            // README.TXT gets the same treatment, so both names are in the list the loop walks.
            var readMeTxt = updateFiles.FirstOrDefault(f => string.Equals(f.FileName, "README.TXT", StringComparison.OrdinalIgnoreCase));
            if (readMeTxt == null)
            {
                ENCFileReference file1 = new ENCFileReference();
                file1.ProductType = new ProductType((int)ProductTypeEnum.AVCS, "AVCS");
                file1.FileName = "README.TXT";
                file1.FilePath = "README.TXT";
                file1.Volume = "M01X02";
                updateFiles.Add(file1);

            }
            foreach (IENCFileReference fileReference in updateFiles)
            {
                try
                {
                    string filePath = string.Empty;
                    // A reference linked to an ENC takes its folder from the ENC's product. One
                    // without a linked ENC, such as the two entries added above, uses its own
                    // ProductType.
                    if (fileReference.ENC != null)
                    {
                        filePath = FolderLookup.GetProductFolder((ProductTypeEnum)fileReference.ENC.Product.ID);
                    }
                    else
                    {
                        filePath = FolderLookup.GetProductFolder((ProductTypeEnum)fileReference.ProductType.ID);
                    }

                    currentProgress++;

                    // Progress is raised only on every third file: with 10 entries, events fire at
                    // files 3, 6 and 9 as 30, 60 and 90 percent. Count includes the entries added
                    // above, so it is at least 2 and the division is never by zero.
                    if (currentProgress % 3 == 0)
                    {
                        progress = currentProgress * 100 / (updateFiles.Count());
                        status = string.Format("Creating catalog file for {0} ...", fileReference.FileName);
                        ProgressChanged(this, new ProgressChangedEventArgs(progress, status));
                    }

                    var encFilereferencePath = Path.Combine(new[] { filePath, "ENC_ROOT" });
                    // The record is built from the reference's FilePath and the product's ENC_ROOT
                    // folder; bounds, volume, CRC and comment are then copied from the reference.
                    catalogueRecord = CatalogRecord.CreateFromAbsolute(fileReference.FilePath, encFilereferencePath);
                    if (fileReference != null)
                    {
                        catalogueRecord.Nlat = fileReference.NLat;
                        catalogueRecord.Slat = fileReference.SLat;
                        catalogueRecord.Wlon = fileReference.WLong;
                        catalogueRecord.Elon = fileReference.ELong;
                        catalogueRecord.Volume = fileReference.Volume;
                        catalogueRecord.CRC = fileReference.CRC;

                        catalogueRecord.Comment = fileReference.Comment;
                        listOfCatRecords.Add(catalogueRecord);
                    }
                }
                catch (Exception ex)
                {
                    // A reference that throws is reported and left out while the loop carries on,
                    // so the catalogue can hold fewer records than the list has entries.
                    new ExceptionHandler(ex);
                }

            }
            status = string.Format("Creating catalog file stream please wait...");
            // The remaining status messages reuse the last computed percentage rather than a new
            // one.
            ProgressChanged(this, new ProgressChangedEventArgs(progress, status));

            S57CatalogWriter cat = new S57CatalogWriter();
            // Writer progress is forwarded to OnProgress during encoding. The handler is removed
            // afterwards with a fresh delegate, which works because delegates with the same target
            // and method compare equal.
            cat.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            cat.WriteCatalogFile(memoryStream, listOfCatRecords);
            cat.ProgressChanged -= new ProgressChangedEventHandler(ProgressChanged);
            status = string.Format("Creating catalog file please wait...");
            ProgressChanged(this, new ProgressChangedEventArgs(progress, status));

            // WriteCat31File closes and disposes memoryStream, so the stream must not be used
            // after this call.
            file = WriteCat31File(memoryStream);

            status = string.Format("Creating catalog file complete...");
            ProgressChanged(this, new ProgressChangedEventArgs(progress, status));

            return file;
        }


        /// <summary>
        /// Writes SERIAL.ENC in the AVCS folder for the product, stamped with ExchangesetDateTime.
        /// Unless something such as CreateProductsFile has set that property, it holds
        /// default(DateTime).
        /// </summary>
        public string CreateSerialENCFile(IENCProduct productType)
        {
            string serialENCPath = Path.Combine(Path.Combine(new[] { FolderLookup.AVCSFolder }), "SERIAL.ENC");
            if (!string.IsNullOrEmpty(serialENCPath))
            {
                FileInfo serialENCFile = new FileInfo(serialENCPath);
                if (!Directory.Exists(serialENCFile.DirectoryName))
                    Directory.CreateDirectory(serialENCFile.DirectoryName);
                // Clearing the attributes drops any read-only flag, so the existing file can be
                // overwritten.
                if (serialENCFile.Exists)
                    serialENCFile.Attributes = FileAttributes.Normal;

                new SerialENC(productType) { PublicationDate = ExchangesetDateTime }.WriteSerialENC(serialENCPath);

            }

            return serialENCPath;
        }

        /// <summary>
        /// CreateProductsFile sets this from the PRODUCTS.TXT date, and the serial file and the
        /// year/week folder paths are derived from it.
        /// </summary>
        public DateTime ExchangesetDateTime { get; set; }

        /// <summary>
        /// Creates the products file.
        /// </summary>
        /// <returns>The file path of the created products file.</returns>
        public string CreateProductsFile()
        {
            // PRODUCTS.TXT is read and, when needed, rewritten in place; its DATE becomes
            // ExchangesetDateTime.
            string avcsPath = Path.Combine(Path.Combine(FolderLookup.AVCSFolder, "INFO"), "PRODUCTS.TXT");
            try
            {
                ProductsFile productsFile = new ProductsFile();
                productsFile.Load(avcsPath);

                ExchangesetDateTime = productsFile.DATE;
                // When no product cell name starts with GB8, the GB8 entry is taken from the AIO
                // PRODUCTS.TXT for the same year and week and spliced into the AVCS file.
                var gb8Product = productsFile.Products.Where(p => p.CellName.StartsWith("GB8")).FirstOrDefault();
                if (gb8Product == null)
                {
                    int week = TimeFunctions.GetWeek(productsFile.DATE);
                    int year = productsFile.DATE.Year;
                    var aioProductsFileName = GetAioProductsTxtPath();
                    // GetAioProductsTxtPath returns an empty string when the AIO file is absent.
                    // File.Exists treats that as missing, so the AVCS file is then left as it is.
                    if (File.Exists(aioProductsFileName))
                    {
                        ProductsFile aioProductsFile = new ProductsFile();
                        aioProductsFile.Load(aioProductsFileName);
                        gb8Product = aioProductsFile.Products.Where(p => p.CellName.StartsWith("GB8")).FirstOrDefault();

                        var lines = File.ReadAllLines(avcsPath).ToList();
                        // The entry goes before the last line: with 5 lines it is inserted at
                        // index 4, which keeps the final line last.
                        var index = lines.Count - 1;
                        lines.Insert(index, gb8Product.EncodeEN());
                        File.WriteAllLines(avcsPath, lines.ToArray());
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are reported rather than thrown, and the path is returned either way.
                new ExceptionHandler(ex);
            }
            return avcsPath;
        }


        public string RootDataFolder { get { return this.FolderLookup.RootFolder; } }

        /// <summary>
        /// Adds one NAVWARN_*.kml from Root\Navarea, namely the last name Directory.GetFiles
        /// returns, and only then every .png in that folder. When no kml matches, nothing is added.
        /// </summary>
        public void AddNavWarningExport(List<string> fileList)
        {
            try
            {
                // Adding Navigation warning files..
                if (!string.IsNullOrEmpty(RootDataFolder))
                {
                    string navWarningFolder = Path.Combine(RootDataFolder, "Navarea");
                    if (Directory.Exists(navWarningFolder))
                    {
                        var kml = Directory.GetFiles(navWarningFolder, "NAVWARN_*.kml").LastOrDefault();
                        if (kml != null)
                        {
                            fileList.Add(kml);

                            foreach (var pngItem in Directory.GetFiles(navWarningFolder, "*.png"))
                            {
                                fileList.Add(pngItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void AddRigMovementExport(List<string> fileList)
        {
            try
            {
                // Adding Rig Movements..
                if (!string.IsNullOrEmpty(RootDataFolder))
                {
                    string navWarningFolder = Path.Combine(RootDataFolder, "Navarea");
                    if (Directory.Exists(navWarningFolder))
                    {
                        // The MODU.KML path is added whenever the Navarea folder exists; whether
                        // the file itself exists is not checked here.
                        string kml = Path.Combine(navWarningFolder, "MODU.KML");
                        fileList.Add(kml);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void AddPiracyExport(List<string> fileList)
        {
            try
            {
                // Adding Piracy file..
                if (!string.IsNullOrEmpty(RootDataFolder))
                {
                    // The file is added only when it exists, and nothing is added when
                    // RootDataFolder is empty.
                    string piracyFile = Path.Combine(RootDataFolder, "Piracy", "Piracy.XML");
                    if (File.Exists(piracyFile))
                    {
                        fileList.Add(piracyFile);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }


        public void AddWeatherExport(List<string> fileList, string fileName = "")
        {
            try
            {
                // An empty or omitted fileName adds nothing.
                if (string.IsNullOrEmpty(fileName))
                    return;
                // Adding Weather..
                if (!string.IsNullOrEmpty(RootDataFolder))
                {
                    string directoryPath = Path.Combine(RootDataFolder, "Weather");
                    Console.WriteLine($"Add Weather {directoryPath}");
                    if (Directory.Exists(directoryPath))
                    {

                        // Only zips last written within the past seven days are added.
                        var validTime = DateTime.UtcNow.Subtract(new TimeSpan(7, 0, 0, 0));
                        IEnumerable<FileInfo> fileInfos = new List<FileInfo>();
                        // A name containing World must match exactly as <name>.zip. Any other name
                        // matches as a prefix, so Atlantic picks up both Atlantic_01.zip and
                        // Atlantic_02.zip.
                        if (fileName.Contains("World"))
                            fileInfos = Directory.GetFiles(directoryPath, $"{fileName}.zip").Select(f => new FileInfo(f));
                        else if (!string.IsNullOrEmpty(fileName))
                            fileInfos = Directory.GetFiles(directoryPath, $"{fileName}*.zip").Select(f => new FileInfo(f));

                        foreach (var fileInfo in fileInfos)
                        {
                            if (fileInfo.LastWriteTime >= validTime)
                                fileList.Add(fileInfo.FullName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }


        /// <summary>
        /// Add belritia catalogue exports
        /// </summary>
        /// <param name="fileList"></param>
        public void AddBELRITIACatalogueExport(List<string> fileList)
        {
            try
            {
                //Adding BELRITIA catalogue
                if (!string.IsNullOrEmpty(RootDataFolder))
                {
                    // Adds Root\Catalogues\belritiaCatalogues.zip only when it exists.
                    string catalogueFilePath = Path.Combine(RootDataFolder, "Catalogues", "belritiaCatalogues.zip");
                    if (File.Exists(catalogueFilePath))
                    {
                        fileList.Add(catalogueFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }


        public void AddPermitsExport(string machineID, List<string> fileList)
        {
            try
            {
                // Adding Permits..
                if (!string.IsNullOrEmpty(RootDataFolder))
                {
                    // Searches Root\Permits\<machineID> and all its subfolders for PERMIT.TXT and
                    // .zip files created within the last seven days. Unlike the weather export,
                    // this tests CreationTime, not LastWriteTime.
                    string directoryPath = Path.Combine(RootDataFolder, "Permits", machineID);
                    if (Directory.Exists(directoryPath))
                    {

                        var validTime = DateTime.UtcNow.Subtract(new TimeSpan(7, 0, 0, 0));
                        foreach (var fileInfo in Directory.GetFiles(directoryPath, "PERMIT.TXT", SearchOption.AllDirectories).Select(f => new FileInfo(f)))
                        {
                            if (fileInfo.CreationTime >= validTime)
                                fileList.Add(fileInfo.FullName);
                        }
                        foreach (var fileInfo in Directory.GetFiles(directoryPath, "*.zip", SearchOption.AllDirectories).Select(f => new FileInfo(f)))
                        {
                            if (fileInfo.CreationTime >= validTime)
                                fileList.Add(fileInfo.FullName);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public string GetFullPath(string partialPath)
        {
            // The path is resolved relative to the AVCS ENC_ROOT folder; a rooted partialPath is
            // returned by Path.Combine as it is.
            return Path.Combine(FolderLookup.AVCSFolder, "ENC_ROOT", partialPath);
        }

        public void AddIHOHeaderFiles(List<FileInfo> fileList)
        {
            try
            {
                // IHO.CRT and IHO.PUB from the AVCS folder are each added only when present, so
                // the list gains zero, one or two entries.
                string directoryPath = Path.Combine(new[] { FolderLookup.AVCSFolder });
                string iHOCRTFile = Path.Combine(directoryPath, "IHO.CRT");
                if (File.Exists(iHOCRTFile))
                {
                    fileList.Add(new FileInfo(iHOCRTFile));
                }
                string iHOPUBFile = Path.Combine(directoryPath, "IHO.PUB");
                if (File.Exists(iHOPUBFile))
                {
                    fileList.Add(new FileInfo(iHOPUBFile));
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public string GetSerialAIOPath()
        {
            // The path is returned whether or not the file exists.
            return Path.Combine(FolderLookup.AVCSFolder, "SERIAL.AIO");
        }

        public string GetSerialENCPath()
        {
            return Path.Combine(FolderLookup.AVCSFolder, "SERIAL.ENC");
        }

        public string[] GetAvcsReadMePath()
        {
            // Looks under AVCS\ENC_ROOT\AVCS\<year>\<week> of ExchangesetDateTime, with the week
            // not zero-padded. The folder is created first, so a missing folder yields an empty
            // array from GetFiles instead of an exception.
            string avcsWeekYearFolderPath = Path.Combine(new[] { FolderLookup.AVCSFolder, "ENC_ROOT", "AVCS", ExchangesetDateTime.Year.ToString(), TimeFunctions.GetWeek(ExchangesetDateTime).ToString() });
            if (!Directory.Exists(avcsWeekYearFolderPath))
                Directory.CreateDirectory(avcsWeekYearFolderPath);

            return Directory.GetFiles(avcsWeekYearFolderPath, "README.TXT", SearchOption.AllDirectories);
        }

        public string GetAioYearWeekPath()
        {
            // Builds AVCS\ENC_ROOT\AIO\<year>\<week>\01\01 from ExchangesetDateTime without
            // creating the folder or checking that it exists.
            return Path.Combine(new[] { FolderLookup.AVCSFolder, "ENC_ROOT", "AIO", ExchangesetDateTime.Year.ToString(), TimeFunctions.GetWeek(ExchangesetDateTime).ToString(), "01", "01" });

        }

        /// <summary>
        /// Reads the AVCS PRODUCTS.TXT again for its date and returns
        /// AVCS\AIO\&lt;year&gt;\&lt;week&gt;\PRODUCTS.TXT if that file exists, otherwise an empty
        /// string. Unlike the other year/week paths, this one is not under ENC_ROOT and does not
        /// use ExchangesetDateTime.
        /// </summary>
        public string GetAioProductsTxtPath()
        {
            string file = string.Empty;
            string avcsPath = Path.Combine(FolderLookup.AVCSFolder, "INFO", "PRODUCTS.TXT");
            ProductsFile productsFile = new ProductsFile();
            productsFile.Load(avcsPath);
            int week = TimeFunctions.GetWeek(productsFile.DATE);
            int year = productsFile.DATE.Year;
            var aioProductsFilePath = Path.Combine(new[] { FolderLookup.AVCSFolder, "AIO", year.ToString(), week.ToString(), "PRODUCTS.TXT" });
            if (File.Exists(aioProductsFilePath))
            {
                file = aioProductsFilePath;
            }
            return file;
        }


        /// <summary>
        /// Copies the encoded catalogue to AVCS\ENC_ROOT\CATALOG.031, replacing any earlier file,
        /// and returns that path.
        /// </summary>
        private string WriteCat31File(Stream catalogFileStream)
        {
            string encRootPath = Path.Combine(FolderLookup.AVCSFolder, "ENC_ROOT");
            try
            {
                if (!Directory.Exists(encRootPath))
                    Directory.CreateDirectory(encRootPath);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            var filePath = Path.Combine(encRootPath, "CATALOG.031");
            string file = string.Empty;
            if (catalogFileStream != null & !string.IsNullOrEmpty(filePath))
            {
                try
                {
                    FileInfo catalogueFile = new FileInfo(filePath);
                    if (!Directory.Exists(catalogueFile.DirectoryName))
                        Directory.CreateDirectory(catalogueFile.DirectoryName);
                    // Clearing the attributes removes a read-only flag that would otherwise make
                    // FileMode.Create fail.
                    if (catalogueFile.Exists)
                        catalogueFile.Attributes = FileAttributes.Normal;
                    using (FileStream outStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        // Rewinding makes the copy start at the first byte, whatever position the
                        // writer left the stream at.
                        catalogFileStream.Position = 0;
                        catalogFileStream.CopyTo(outStream, 2048);
                        outStream.Flush();
                    }

                }
                finally
                {
                    // The stream is closed here whether or not the copy succeeds, so this method
                    // owns it. On failure the exception still propagates and no path is returned.
                    catalogFileStream.Close();
                    catalogFileStream.Dispose();
                    file = filePath;
                }
            }
            return file;
        }
    }


}
