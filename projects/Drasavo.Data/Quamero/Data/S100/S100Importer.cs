/*
 * Imports S-100 material into the working folder and the database manager. Import first treats the
 * path as an exchange set, meaning a file named CATALOG.XML; if that does not succeed it tries a
 * feature catalogue XML, then a portrayal catalogue as XML or zip, then an S-128 product catalogue
 * GML. For an exchange set, entries that point to feature and portrayal catalogues are imported
 * first. Each dataset file is then copied into its product folder, given a per-product step, and
 * recorded. Finally the S-101 cells that were touched are rebuilt through the cache. Progress goes
 * to the feedback object saved by Import, and a flag prevents a second exchange-set import from
 * starting while one is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.General;
using Drasavo.IO;
using Drasavo.IO.Spatial;
using PureHDF;
using Quamero.Data.S100.Common;
using Quamero.Data.S100.Portrayal_Catalogue;
using Quamero.Data.S101;
using Quamero.Data.S102;
using Quamero.Data.S104;
using Quamero.Data.S111;
using Quamero.Data.S100.S124;
using Quamero.Data.S100.S128;

namespace Quamero.Data.S100;

/// <summary>
/// Class to automate the process of importing S100 data
/// </summary>
public class S100Importer : IImporter
{
    /// <summary>
    /// The read-writer is created from the same working folder that the imports below copy into.
    /// </summary>
    public S100Importer(string workingFolder, S100_DatabaseManager dbManager)
    {
        this.workingFolder = workingFolder;
        this.dbManager = dbManager;
        this.databaseReadWriter = new S100_DatabaseReadWriter(workingFolder);
    }

    public CompileENC SencCompiler { get; set; }

    public async Task<bool> Import(string fileName, IProgressFeedback feedback)
    {
        // Kept in a field so that the private import steps can report progress without taking it
        // as a parameter.
        this.feedback = feedback;

        bool found = false;

        // The exchange-set path returns false for any file not named CATALOG.XML, and also while
        // another exchange-set import is running; in both cases the other importers below still
        // get the file.
        found = await ImportExchangeSet(fileName);
        if (!found)
        {
            found = ImportFeatureCatalogue(fileName);
            if (found)
            {
                return true;
            }

            found = ImportPortrayalCatalogue(fileName);
            if (found)
            {
                return true;
            }

            found = ImportProductCatalogue(fileName);
            if (found)
            {
                // The product catalogue entries were stored in dbManager.ProductCatalogue, and
                // Save128 persists them.
                dbManager.Save128();
                return true;
            }
        }


        // found can only be true here after an exchange set was imported. productID still holds
        // the product of the last portrayal catalogue this instance imported, possibly during an
        // earlier call, so that value decides whether S-101 is reinitialised.
        if (found)
        {
            if (productID == "S-101")
            {
                // Make sure the dataset is ready to go
                dbManager.S101CatalogueManager.ReInitialise();
            }
        }

        return found;
    }

    /// <summary>
    /// Accepts only a ".xml" file, in any letter case, whose product id is listed in keys, and
    /// copies it under a fixed name. For example, id "S-101" goes to
    /// &lt;working&gt;/S100/S-101/FeatureCatalog.xml and overwrites any existing copy. Any
    /// exception is passed to ExceptionHandler and the method returns false.
    /// </summary>
    private bool ImportFeatureCatalogue(string fileName)
    {
        FileInfo source = new FileInfo(fileName);
        bool result = false;
        try
        {
            if (source.Extension.ToLower() == ".xml")
            {
                S100FeatureCatalogue featureCatalogue = new S100FeatureCatalogue();
                featureCatalogue.LoadFromFile(fileName);
                if (!string.IsNullOrEmpty(featureCatalogue.ProductId) && keys.Contains(featureCatalogue.ProductId))
                {
                    feedback?.Progress(1, "Importing " + source.Name);
                    source = new FileInfo(fileName);
                    var targetFileName = Path.Combine(workingFolder, "S100", featureCatalogue.ProductId, "FeatureCatalog.xml");
                    FileInfo target = new FileInfo(targetFileName);
                    if (!Directory.Exists(target.DirectoryName))
                    {
                        Directory.CreateDirectory(target.DirectoryName);
                    }

                    File.Copy(source.FullName, targetFileName, true);
                    result = true;
                }
            }
        }
        catch (Exception ex)
        {
            var eh = new ExceptionHandler(ex);
        }

        return result;
    }

    private bool ImportPortrayalCatalogue(string fileName)
    {
        FileInfo source = new FileInfo(fileName);
        bool result = false;

        var sourcePath = source.DirectoryName;
        var targetPath = string.Empty;



        if (fileName.ToLower().EndsWith(".zip"))
        {
            // The test runs on the whole lowered path, so a folder name containing "portrayal" or
            // "pc" also makes the zip match.
            if (fileName.ToLower().Contains("portrayal") || fileName.ToLower().Contains("pc") )
            {
                // Extract the contents of the file into the Working folder
                targetPath = System.IO.Path.Combine(workingFolder, "S100", "S-101", "temp");
                if (!System.IO.Directory.Exists(targetPath))
                {
                    System.IO.Directory.CreateDirectory(targetPath);
                }

                // Delete the old cached files
                foreach (var file in System.IO.Directory.GetFiles(targetPath, "*.*", System.IO.SearchOption.AllDirectories))
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        var eh = new ExceptionHandler(ex);
                    }
                }

                foreach (var subDir in System.IO.Directory.GetDirectories(targetPath))
                {
                    try
                    {
                        System.IO.Directory.Delete(subDir, true);
                    }
                    catch (Exception ex)
                    {
                        var eh = new ExceptionHandler(ex);
                    }
                }

                var unZippedFileName = System.IO.Path.Combine(targetPath, source.Name);
                // The zip is copied into the temp folder and extracted there; a failed extraction
                // is only logged, and the search below then runs on whatever was unpacked.
                File.Copy(source.FullName, unZippedFileName, true);
                try
                {
                    System.IO.Compression.ZipFile.ExtractToDirectory(unZippedFileName, targetPath);
                }
                catch (Exception ex)
                {
                    var eh = new ExceptionHandler(ex);
                }

                var portrayalFileName = System.IO.Directory.GetFiles(targetPath, "portrayal*.xml", SearchOption.AllDirectories).FirstOrDefault();
                // The recursive call takes the XML branch below, which copies the whole folder
                // that holds the first portrayal*.xml file found; the method returns false if no
                // such file exists.
                return portrayalFileName != null && ImportPortrayalCatalogue(portrayalFileName);
            }
        }

        // Unlike the feature-catalogue check, this extension comparison is case-sensitive.
        if (source.Extension == ".xml")
        {
            // Load the metadata and check if it is PortrayalCatalogue
            S100PortrayalCatalogue portrayalCatalogue = new S100PortrayalCatalogue();
            portrayalCatalogue.LoadFromFile(fileName);
            if (!string.IsNullOrEmpty(portrayalCatalogue.ProductID) && keys.Contains(portrayalCatalogue.ProductID))
            {
                // productID is set before copying because portrayalFolder is built from it, giving
                // <working>/S100/<product>/PortrayalCatalogue.
                productID = portrayalCatalogue.ProductID;
                sourcePath = source.DirectoryName;
                targetPath = portrayalFolder;
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                try
                {
                    // Top-level files are copied flat. dirs lists subfolders at every depth, and
                    // each folder's own files are copied once, so the source tree is copied
                    // without duplicates.
                    var files = Directory.GetFiles(source.DirectoryName);
                    var dirs = Directory.GetDirectories(source.DirectoryName, "*.*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        feedback?.Progress(1, "Importing " + file);
                        source = new FileInfo(file);
                        var targetFileName = Path.Combine(portrayalFolder, source.Name);
                        File.Copy(source.FullName, targetFileName, true);
                    }

                    int count = 0;
                    foreach (var dir in dirs)
                    {
                        count++;
                        // Progress is based on folders done; for example, the 3rd of 4 folders
                        // gives 75. With no subfolders the loop body never runs, so there is no
                        // division by zero.
                        var percent = ((count) * 100) / dirs.Count();
                        feedback?.Progress(percent, "Importing " + dir);
                        foreach (var file in Directory.GetFiles(dir))
                        {
                            source = new FileInfo(file);
                            // String Replace swaps every occurrence of the source path, comparing
                            // ordinally and case-sensitively, to place the file at the same
                            // relative position under the target.
                            var targetFileName = file.Replace(sourcePath, targetPath);
                            FileInfo target = new FileInfo(targetFileName);
                            if (!Directory.Exists(target.DirectoryName))
                            {
                                Directory.CreateDirectory(target.DirectoryName);
                            }

                            File.Copy(source.FullName, targetFileName, true);
                        }
                    }

                    // An exception during copying leaves result false without logging, and any
                    // files copied before it stay in place.
                    result = true;
                }
                catch
                {

                }

            }
        }

        return result;
    }

    private async Task<bool> ImportExchangeSet(string fileName)
    {
        // Check if already running to avoid simultanious importing
        if (IsImportingExchangeSet)
        {
            return false;
        }

        try
        {
            FileInfo source = new FileInfo(fileName);
            if (!source.Exists)
            {
                return false;
            }

            if (!string.Equals(source.Name.ToUpper(), "CATALOG.XML", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // The flag is set only after the name check and is cleared in finally on every exit
            // from this point; it is also cleared earlier, before compiling starts.
            IsImportingExchangeSet = true;
            // Load the catalogue
            S100_ExchangeCatalogue catalogue = new();
            if (catalogue.LoadFile(fileName))
            {
                FileInfo ff = new FileInfo(fileName);
                var sourcePath = ff.Directory.FullName;
                if (catalogue.S100CatalogueDiscoveries.Count > 0)
                {
                    // We have a feature catalogue and/or portrayal catalogue
                    foreach (var catalogueDiscovery in catalogue.S100CatalogueDiscoveries)
                    {
                        var filePath = catalogueDiscovery.FileName;
                        // A plain path is taken relative to the catalogue's folder. IsInsideFolder
                        // then rejects any path that resolves outside it, such as
                        // "../other/FC.xml".
                        var sourceFilename = Path.Combine(source.DirectoryName, filePath);
                        if (filePath.Contains("file:"))
                        {
                            // "file:" is replaced by the catalogue's folder, and paths that end up
                            // outside that folder are skipped. A path without "file:" is taken
                            // relative to the catalogue's folder.
                            sourceFilename = filePath.Replace("file:", source.DirectoryName);
                        }

                        if (!IsInsideFolder(sourceFilename, source.DirectoryName))
                        {
                            continue;
                        }

                        // The scope is checked for "feature" before "portrayal", so a scope that
                        // contains both words is imported as a feature catalogue; the results of
                        // both imports are ignored.
                        if (catalogueDiscovery.Scope.ToLower().Contains("feature"))
                        {
                            // Each feature or portrayal catalogue entry is imported, and dataset
                            // entries in the same catalogue are processed afterwards.
                            ImportFeatureCatalogue(sourceFilename);
                            continue;
                        }

                        if (catalogueDiscovery.Scope.ToLower().Contains("portrayal"))
                        {
                            ImportPortrayalCatalogue(sourceFilename);
                        }
                    }
                }

                if (catalogue.S100DatasetDiscoveries.Count > 0)
                {
                    var count = 0;
                    var compileSet = new HashSet<S100_DatasetDiscovery>();
                    // Each dataset is mapped and copied, then handed to a product step chosen by
                    // substring in the order S-101, S-102, S-104, S-111, S-124; other products are
                    // only copied and recorded.
                    foreach (var ds in catalogue.S100DatasetDiscoveries)
                    {
                        ds.Map(dbManager);
                        var productFolder = dbManager.GetProductFolder(ds);
                        var (sourceFileName, targetFileName) = ds.GetCopyPaths(workingFolder, sourcePath, productFolder);

                        try
                        {
                            FileInfo target = new FileInfo(targetFileName);
                            if (!Directory.Exists(target.Directory.FullName))
                            {
                                Directory.CreateDirectory(target.Directory.FullName);
                            }

                            // The target folder has already been created at this point, but the
                            // "continue" also skips the progress report and the UpdateInsert after
                            // the try block, so the entry is not recorded.
                            if (!File.Exists(sourceFileName) || !IsInsideFolder(sourceFileName, sourcePath))
                            {
                                continue;
                            }

                            File.Copy(sourceFileName, targetFileName, true);

                            if (ds.ProductTypeString.Contains("S-101"))
                            {
                                ProcessS101(compileSet, ds);
                            }
                            else if (ds.ProductTypeString.Contains("S-102"))
                            {
                                await ProcessS102(ds, targetFileName);
                            }
                            else if (ds.ProductTypeString.Contains("S-104"))
                            {
                                await ProcessS104(ds, targetFileName);
                            }
                            else if (ds.ProductTypeString.Contains("S-111"))
                            {
                                ProcessS111(ds, targetFileName);
                            }
                            else if (ds.ProductTypeString.Contains("S-124"))
                            {
                                ProcessS124(ds, targetFileName);
                            }

                            count++;
                            // count includes only datasets that were copied; for example, the 2nd
                            // of 5 gives 40, and skipped entries keep the value below 100.
                            var percent = ((count) * 100) / catalogue.S100DatasetDiscoveries.Count;
                            string feedbackMessage =
                                $"Importing {ds.CellName} ({count} of {catalogue.S100DatasetDiscoveries.Count})";
                            feedback?.Progress(percent, feedbackMessage);
                        }
                        catch (Exception ex)
                        {
                            // An exception in a product step is only logged, and the dataset is
                            // still recorded below.
                            var eh = new ExceptionHandler(ex);
                        }

                        dbManager.UpdateInsert(ds);
                    }

                    dbManager.Save();
                    // The flag is cleared before compiling, so a new exchange-set import can start
                    // while cells are still being rebuilt.
                    IsImportingExchangeSet = false;
                    // Compile the SENC
                    count = 0;
                    // compileSet holds new S-101 datasets and existing S-101 records that accepted
                    // an update. For each one, the cell's SENC file is deleted before GetModel is
                    // called for it, and a failed delete is only logged.
                    foreach (var catalogueDiscovery in compileSet)
                    {
                        count++;
                        var percent = ((count) * 100) / compileSet.Count;
                        var baseFileName = catalogueDiscovery.GetBaseFilePath(workingFolder);
                        feedback?.Progress(percent, "Compiling " + catalogueDiscovery.CellName);
                        S101CellInfo cell = new S101CellInfo(catalogueDiscovery, baseFileName);

                        try
                        {
                            File.Delete(cell.SencFileName);
                        }
                        catch (Exception exception)
                        {
                            var eh = new ExceptionHandler(exception);
                        }

                        dbManager.S101Cache?.GetModel(cell, false);
                    }

                    // A progress of 0 with an empty message resets the progress display.
                    feedback?.Progress(0, "");
                }

                feedback?.Progress(0, "");

                // true means only that the catalogue loaded; it holds even if no dataset was
                // copied.
                return true;
            }

            IsImportingExchangeSet = false;
            return false;
        }
        catch (Exception ex)
        {
            var eh = new ExceptionHandler(ex);
        }
        finally
        {
            IsImportingExchangeSet = false;
        }

        return false;
    }



    /// <summary>
    /// Fills the coverage bounds from the grid's geographic bounds only when the catalogue entry
    /// gave none, and derives the coverage line string from them.
    /// </summary>
    private static void ProcessS111(S100_DatasetDiscovery ds, string targetFileName)
    {
        // Read the current grid
        SurfaceCurrentGrid grid = S111Decoder.LoadFromFile(targetFileName);

        if (ds.DataCoverage.Bounds == null)
        {
            S100_Extent bounds = new S100_Extent();
            bounds.northBoundLatitude = grid.GBounds.top;
            bounds.southBoundLatitude = grid.GBounds.bottom;
            bounds.eastBoundLongitude = grid.GBounds.right;
            bounds.westBoundLongitude = grid.GBounds.left;
            ds.DataCoverage.Bounds = bounds;
            ds.DataCoverage.LineString = bounds.GetLineString();
        }
    }

    /// <summary>
    /// Fills missing coverage bounds from the water-level bounds. Then, if an image handler is set,
    /// it calls the handler once per S-102 dataset that FindByBounds returns for those bounds,
    /// waiting for each call before the next.
    /// </summary>
    private async Task ProcessS104(S100_DatasetDiscovery ds, string targetFileName)
    {
        // Read the current grid
        S104Decoder decoder = new S104Decoder();
        var waterLevel = decoder.LoadFromFile(targetFileName);

        if (ds.DataCoverage.Bounds == null)
        {
            S100_Extent bounds = new S100_Extent();
            bounds.northBoundLatitude = waterLevel.GBounds.top;
            bounds.southBoundLatitude = waterLevel.GBounds.bottom;
            bounds.eastBoundLongitude = waterLevel.GBounds.right;
            bounds.westBoundLongitude = waterLevel.GBounds.left;
            ds.DataCoverage.Bounds = bounds;
            ds.DataCoverage.LineString = bounds.GetLineString();
        }

        var currentGridImageSubscriber = dbManager.OnGenerateS102Images;
        if (currentGridImageSubscriber != null)
        {
            // Generate S=102 grid images as these are required for the display
            var dataset = new[] { "S-102" };
            var gridDatasets = dbManager.FindByBounds(dataset, waterLevel.GBounds);
            foreach (var dds in gridDatasets)
            {
                await currentGridImageSubscriber(dds,  ds);
            }
        }
    }

    /// <summary>
    /// Reads only the bathymetry metadata. It writes the scale limits into ds using the
    /// resolution-to-scale mapping, fills missing bounds, and then waits for the image handler if
    /// one is set.
    /// </summary>
    private async Task ProcessS102(S100_DatasetDiscovery ds, string targetFileName)
    {
        // Decode the old  bathymetry coverage data file to get the minimum and maximum scales
        S102Decoder decoder = new();
        var bathymetryCoverage = decoder.GetBathymetryMetadata(targetFileName);
        bathymetryCoverage.WriteScaleLimits(ds, S102Data.GetMinMaxScalesForResolution);

        if (ds.DataCoverage.Bounds == null)
        {
            S100_Extent bounds = new()
            {
                northBoundLatitude = bathymetryCoverage.GBounds.top,
                southBoundLatitude = bathymetryCoverage.GBounds.bottom,
                eastBoundLongitude = bathymetryCoverage.GBounds.right,
                westBoundLongitude = bathymetryCoverage.GBounds.left
            };

            ds.DataCoverage.Bounds = bounds;
            ds.DataCoverage.LineString = bounds.GetLineString();
        }

        var bathymetrySubscriber = dbManager.OnGenerateS102Image;
        if (bathymetrySubscriber != null)
        {
            // Generate S102 bathymetry images as these are required for the display
            await bathymetrySubscriber(ds);
        }
    }

    /// <summary>
    /// Attempts to generate and assign the outer boundary geometry for a specified S-102 bathymetric dataset.
    /// </summary>
    /// <remarks>This method processes the S-102 dataset to calculate its outer perimeter and updates the
    /// provided dataset's geometry if successful. If the operation does not complete within the specified timeout, the
    /// method returns <see langword="false"/>. Any exceptions during processing are handled internally, and the method
    /// will also return <see langword="false"/> in such cases.</remarks>
    /// <param name="ds">The dataset object that is then saved to the database. This parameter cannot be null.</param>
    /// <param name="targetFileName">The file path to the S-102 bathymetric dataset. This parameter cannot be null or empty.</param>
    /// <param name="timeout">The maximum amount of time to wait for the perimeter generation to complete. This parameter must be a positive
    /// value.</param>
    /// <returns><see langword="true"/> if the outer boundary geometry was successfully generated and assigned; otherwise,
    /// <see langword="false"/>.</returns>
    private bool TryGetOuterPerimeter(S100_DatasetDiscovery ds, string targetFileName, TimeSpan timeout)
    {
        try
        {
            S102Decoder decoder = new S102Decoder();
            BathymetricSurface dataset = decoder.LoadFile(targetFileName);

            if (dataset?.BathymetryCoverage == null)
            {
                return false;
            }

            var count = dataset.BathymetryCoverage.Readings.Count;

            // Run the perimter generation inside all this so that it cannot block indefinitly
            return Task.Run(() =>
            {
                var points = dataset.BathymetryCoverage.GetOuterPerimeter();
                if (points == null || !points.Any())
                {
                    return;
                }

                GM_Curve gm_Curve = new GM_Curve();
                // Coordinates are narrowed to float, with x mapped to X and y mapped to Y.
                gm_Curve.Boundary = points.Select(p => new GM_Point() { Y = (float)p.y, X = (float)p.x }).ToList();
                ds.DataCoverage.LineString = gm_Curve.Shape.GetLineString();
            }).Wait(timeout);
        }
        catch (Exception ex)
        {
            var eh = new ExceptionHandler(ex);
            return false;
        }
    }

    /// <summary>
    /// A null decode result adds nothing; otherwise the warning is added and the S-124
    /// initialisation flag is reset.
    /// </summary>
    private void ProcessS124(S100_DatasetDiscovery ds, string targetFileName)
    {
        // Decode the NW
        S124GMLDecoder decoder124 = new S124GMLDecoder();
        var nw = decoder124.Decode(targetFileName);
        if (nw != null)
        {
            dbManager.S124DataSet.AddNavigationWarning(nw);
            dbManager.Reset124InitialisationFlag();
        }
    }

    /// <summary>
    /// A new dataset is added to the database and queued for compiling. An update is accepted only
    /// for the same edition and the next update number. For example, if the existing record has
    /// edition 3 and update 2, update 3 is stored under key 3 and the existing record is queued,
    /// while update 4 is ignored. Any other purpose does nothing here.
    /// </summary>
    private void ProcessS101(HashSet<S100_DatasetDiscovery> compileSet, S100_DatasetDiscovery ds)
    {
        // Look to see if there is an existing dataset and do any updates
        S100_DatasetDiscovery existing = null;
        var found = false;
        var updateNumber = 0;
        if (ds.Purpose == S100_Purpose.newDataset.ToString())
        {
            // A new dataset so import
            compileSet.Add(ds);
            dbManager.AddDiscoveryItem(ds);
        }
        else if (ds.Purpose == S100_Purpose.update.ToString())
        {
            // These MUST be in sequence
            var cellName = ds.CellName;
            // existing starts null on every call, so this lookup always runs; the cell must
            // already be known to dbManager because the result is dereferenced.
            if (existing == null || existing.CellName != cellName)
            {
                existing = dbManager.FindProductByCellName("S-101", cellName);
                updateNumber = existing.UpdateNumber;
            }

            // Ensure they go in in the correct order
            if (existing.EditionNumber == ds.EditionNumber && ds.UpdateNumber == (updateNumber + 1))
            {
                existing.Updates[ds.UpdateNumber] = ds;
                updateNumber++;
                found = true;
            }

            if (found)
            {
                compileSet.Add(existing);
            }
        }
    }

    /// <summary>
    /// Accepts only a ".gml" file and waits for the asynchronous import by blocking on Result.
    /// Products are stored by dataset name, so a later product with the same name replaces an
    /// earlier one. Products are stored whatever Import returned, and any exception, including one
    /// thrown by Result, is logged and gives false.
    /// </summary>
    private bool ImportProductCatalogue(string fileName)
    {
        FileInfo source = new FileInfo(fileName);
        bool result = false;
        try
        {
            if (source.Extension.ToLower() == ".gml" )
            {
                S128_ProductCatalogue productCatalogue = new S128_ProductCatalogue();
                result = productCatalogue.Import(fileName).Result;

                foreach (var product in productCatalogue.s128_Products.Values)
                {
                    this.dbManager.ProductCatalogue[product.DatasetName] = product;
                }
            }
        }
        catch (Exception ex)
        {
            var eh = new ExceptionHandler(ex);
        }

        return result;
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        // Both paths are made full, and the folder gets exactly one trailing separator. This way
        // "C:\data\set2\x" is not inside "C:\data\set", and the folder itself does not count as
        // inside.
        var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(path);
        // The comparison ignores case.
        return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }

    public delegate bool CompileENC(S101ENCDataModel enc);


    private readonly string workingFolder;
    private readonly S100_DatabaseManager dbManager;
    private readonly S100_DatabaseReadWriter databaseReadWriter;
    private IProgressFeedback feedback;
    /// <summary>
    /// Checked and set by ImportExchangeSet so that only one exchange-set import runs at a time.
    /// </summary>
    private bool IsImportingExchangeSet = false;

    /// <summary>
    /// Rebuilt from productID on every read, so it changes as soon as a new portrayal catalogue
    /// sets productID.
    /// </summary>
    private string portrayalFolder
    {
        get
        {
            return Path.Combine(this.workingFolder, "S100", this.productID, "PortrayalCatalogue");
        }
    }
    private string productID = "";
    /// <summary>
    /// These are the only product ids accepted by the feature and portrayal catalogue importers;
    /// S-124, which the exchange-set path processes, is not among them.
    /// </summary>
    private string[] keys = new string[] {"S-101",
            "S-102",
            "S-104",
            "S-111",
            "S-129"};
}
