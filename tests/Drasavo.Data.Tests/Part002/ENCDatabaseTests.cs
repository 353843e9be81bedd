/*
 * Tests how exchange sets, catalogues, permits and manual updates flow into the chart-cell
 * database (S57DBManager), and how that database keeps its data across reopening. The helpers
 * build the data on disk: WriteExchangeSet writes SERIAL.ENC, PRODUCTS.TXT and a CATALOG.031,
 * BuoyCell encodes real S-57 cells, and ImportCellWithUpdate writes the cell files with their CRCs
 * and imports them. Most tests then open a fresh S57DBManager over the same TestFolders to show
 * what was saved to disk. Every test works in its own temporary directory, so nothing is shared
 * between tests except the fixed HWID.
 */
using System;
using System.IO;
using System.Linq;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.S57;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Xunit;
using ENCPermit = Drasavo.Data.ENC.ENCPermit;
using ProductType = Drasavo.Data.ENC.SQLDB.ProductType;

namespace Drasavo.Data.Tests.Part002
{
    public class ENCDatabaseTests
    {
        // The data folders with a fixed HW_ID (the licence behind the real one is not asked); the
        // display tests of 029 use them too.
        internal class TestFolders : IFolderLookup
        {
            /// <summary>
            /// Gives every folder path except HWID, so the tests use the normal folder layout under
            /// the temporary root.
            /// </summary>
            readonly FolderLookUp folders;
            public TestFolders(string root) { folders = new FolderLookUp(root); }
            /// <summary>
            /// Fixed value; the cache tests pass it to S63Value when they load or decrypt cells.
            /// </summary>
            public string HWID => "12345";
            public string RootFolder { get => folders.RootFolder; set => folders.RootFolder = value; }
            public string AVCSFolder => folders.AVCSFolder;
            public string NOAAFolder => folders.NOAAFolder;
            public string ARCSFolder => folders.ARCSFolder;
            public string PRIMARFolder => folders.PRIMARFolder;
            public string AUSFolder => folders.AUSFolder;
            public string NZFolder => folders.NZFolder;
            public string DatabaseFolder => folders.DatabaseFolder;
            public string UndefinedFolder => folders.UndefinedFolder;
            public string GetProductFolder(ProductTypeEnum productType) => folders.GetProductFolder(productType);
        }

        // SERIAL.ENC as SerialENC writes it for the product ("AVCS" gives data server GB).
        internal static void WriteSerial(string folder, string product) =>
            new SerialENC(new ProductType(0, product)).WriteSerialENC(Path.Combine(folder, "SERIAL.ENC"));

        // An AVCS exchange set: SERIAL.ENC, INFO/PRODUCTS.TXT and ENC_ROOT/CATALOG.031 listing a base cell and one update.
        static string WriteExchangeSet(string folder, string cell = "GB5X01NE")
        {
            // INFO must exist before PRODUCTS.TXT is written into it; ENC_ROOT is created further
            // down for the catalogue.
            Directory.CreateDirectory(Path.Combine(folder, "INFO"));
            WriteSerial(folder, "AVCS");
            // The cell line gives edition 3 and extent 50.1 to 50.3 latitude and -1.5 to -1.2
            // longitude, matching the catalogue records below.
            File.WriteAllLines(Path.Combine(folder, "INFO", "PRODUCTS.TXT"), new[]
            {
                ":DATE 20240105 12:00", ":VERSION 1", ":ENC",
                cell + ".000,20240102,3,20240105,1,,50.1,-1.5,50.3,-1.2,"
            });
            string encRoot = Path.Combine(folder, "ENC_ROOT");
            Directory.CreateDirectory(encRoot);
            // Only the catalogue describes the cell: no .000 or .001 file is written here, and the
            // CRCs are fixed strings. The README.TXT entry with implementation TXT is not a cell,
            // so it gives no file reference.
            using (var stream = File.Create(Path.Combine(encRoot, "CATALOG.031")))
                new S57CatalogWriter().WriteCatalogFile(stream, new[]
                {
                    new CatalogRecord { FilePath = "GB\\" + cell + "\\3\\0\\" + cell + ".000", Slat = 50.1, Wlon = -1.5, Nlat = 50.3, Elon = -1.2, CRC = "0A1B2C3D", Comment = "EDTN=3,UPDN=0,UADT=20240102,ISDT=20240102" },
                    new CatalogRecord { FilePath = "GB\\" + cell + "\\3\\1\\" + cell + ".001", Slat = 50.1, Wlon = -1.5, Nlat = 50.3, Elon = -1.2, CRC = "11223344", Comment = "EDTN=3,UPDN=1" },
                    new CatalogRecord { FilePath = "README.TXT", Implementation = "TXT" }
                }.ToList());
            // Returns the folder so callers can pass it straight to an import.
            return folder;
        }

        [Fact]
        public void ImportsAnExchangeSetIntoTheDatabase()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var folders = new TestFolders(root);
            string volume = WriteExchangeSet(Path.Combine(root, "volume"));

            // The loader gets its own manager; the asserts below open another one, so they read
            // only what the import saved.
            var loader = new ENCVolumeLoader(folders, new S57DBManager(folders));
            Assert.Equal(S63ErrorCode.NoError, loader.ImportDiskVolume(volume, 0, null));

            var db = new S57DBManager(folders);
            var enc = db.GetENC("GB5X01NE", db.GetENCProduct(ProductTypeEnum.AVCS));
            Assert.NotNull(enc);
            // Edition 3 comes from EDTN=3, and LastUpdateNumber 1 from the second record, UPDN=1.
            Assert.Equal(3, enc.Edition);
            Assert.Equal(1, enc.LastUpdateNumber);
            Assert.Equal(5, enc.UsageBand);
            Assert.Equal(50.3, enc.Bounds.top, 4);
            // Only the two cell files become references; the README entry does not.
            Assert.Equal(new[] { "GB5X01NE.000", "GB5X01NE.001" }, enc.FileReferences.Select(r => r.FileName).OrderBy(n => n));
            // The base cell is stored under AVCSFolder/ENC_ROOT, and the catalogue's backslash
            // path GB\GB5X01NE\3\0 becomes a path of folders.
            Assert.Equal(Path.Combine(folders.AVCSFolder, "ENC_ROOT", "GB", "GB5X01NE", "3", "0", "GB5X01NE.000"), db.GetBaseCellPath(enc));
            // The query box, -1.4 to -1.3 longitude and 50.2 to 50.25 latitude, lies inside the
            // cell's extent. The box at 10..11 lies far outside it and must find nothing.
            Assert.Contains(enc.ID, db.FindByBounds(new Drasavo.IO.Spatial.GBounds(-1.4, 50.2, -1.3, 50.25)));
            Assert.Empty(db.FindByBounds(new Drasavo.IO.Spatial.GBounds(10, 10, 11, 11)));
        }

        // The chart view points the catalogue's hooks at its S-100 database (GlobeViewer.InitialiseSupportS101):
        // a cell added from a catalogue is indexed there, and a deleted one leaves it.
        [Fact]
        public void AddedAndDeletedCellsReachTheS100Database()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var s100 = new global::Quamero.Data.S100.S100_DatabaseManager(root);
            // The hooks are set when the manager is built, so they fire both when a cell is added
            // and when one is deleted.
            var db = new S57DBManager(new TestFolders(root)) { OnDeleteS57 = s100.DeleteS57, OnUpdateInsertS57 = s100.AddOrUpdateS57 };
            // Built with Path.Combine, so the path uses the platform's separator instead of the
            // backslashes the catalogues use.
            var record = new CatalogRecord { FilePath = Path.Combine("GB", "GB5X01NE", "3", "0", "GB5X01NE.000"), Slat = 50.1, Wlon = -1.5, Nlat = 50.3, Elon = -1.2, Comment = "EDTN=3,UPDN=0,UADT=20240102,ISDT=20240102" };

            db.AddBaseCell(ProductTypeEnum.AVCS, record, Path.Combine(root, "GB5X01NE.000"), UsageBand.Harbour);
            Assert.NotNull(s100.FindProductByCellName("S57", "GB5X01NE"));

            // The cell is found again through the database before it is deleted, so the delete
            // goes through the same path the application uses.
            db.Delete(db.GetENC("GB5X01NE", db.GetENCProduct(ProductTypeEnum.AVCS)), true);
            Assert.Null(s100.FindProductByCellName("S57", "GB5X01NE"));
        }

        /// <summary>
        /// The update flag picks the encoder: CellUpdateEncoder for an update file, BaseCellEncoder
        /// for a .000 cell.
        /// </summary>
        static byte[] Encode(S57ENCDataSet dataSet, bool update)
        {
            var stream = new MemoryStream();
            if (update) new CellUpdateEncoder(dataSet).Encode(new BinaryWriter(stream));
            else new BaseCellEncoder(dataSet).Encode(new BinaryWriter(stream));
            // ToArray copies the whole buffer whatever the stream's position, so the stream needs
            // no rewind after writing.
            return stream.ToArray();
        }

        // A cell (or update) holding one buoy on an isolated node.
        static byte[] BuoyCell(string update, uint nodeId, uint featureId, string name, string cell = "GB5X01NE")
        {
            var dataSet = new S57ENCDataSet();
            dataSet.DataSetGeneralInformationRecord = new S57DataSetGeneralInformationRecord(1);
            var id = dataSet.DataSetGeneralInformationRecord.DataSetIdentification;
            // The data set name keeps the .000 suffix for updates too; only UpdateNumber tells an
            // update from the base cell.
            id.DataSetName = cell + ".000";
            id.EditionNumber = "3";
            id.UpdateNumber = update;
            id.IssueDate = "20240102";
            // Only the base cell gets the parameter record with compilation scale 22000; the
            // update file goes without it.
            if (update == "0")
                dataSet.DataSetGeographicReferenceRecord = new S57DataSetGeographicReferenceRecord(new S57DataSetParameterField(2) { CompilationScale = 22000 });
            var node = new S57VectorRecord(RecordName.VectorIsolatedNode, nodeId);
            // Integer coordinates: with the factor of 10000000 this is -1.3, 50.2, inside the
            // catalogue extent.
            node.AddCoordinates2D(new S57CoordinateField2D(new[] { new Drasavo.IO.Spatial.GPoint(-13000000, 502000000) }));
            dataSet.AddVector(node);
            var feature = new S57FeatureRecord(new S57FeatureRecordIdentifierField(featureId, GeometricPrimitive.Point, 2, 17));
            feature.ObjectIdentifierField = new S57FeatureRecordObjectIdentifierField(540, featureId, 1);
            // Label 116 carries the buoy's name ("Buoy A" or "Buoy B"), which tells the base
            // feature from the update's feature.
            feature.AddAttributes(new[] { new IHOAttrValue(116, name) });
            // Links the feature to the node by its record identifier; the model joins the two
            // through this pointer.
            feature.AddSpatialPointers(new[] { new SpatialPointer(node.RecordId.RecordIdentifier) });
            dataSet.AddFeature(feature);
            // Any update number other than "0" is encoded with the update encoder.
            return Encode(dataSet, update != "0");
        }

        // Imports an exchange set holding a base cell and one update, or the given number (with their real CRCs).
        internal static S57DBManager ImportCellWithUpdate(TestFolders folders, bool encrypted = false, bool serial = true, int updates = 1, string cell = "GB5X01NE")
        {
            // Starts from WriteExchangeSet's files; its CATALOG.031, with fixed CRCs, is replaced
            // further down.
            string volume = WriteExchangeSet(Path.Combine(folders.RootFolder, "volume"), cell);
            // Without SERIAL.ENC the import cannot tell the product type (see
            // UnencryptedSetWithoutSerialIsUndefinedAndOnBoard).
            if (!serial) File.Delete(Path.Combine(volume, "SERIAL.ENC"));
            // The base and the update use different node and feature identifiers (7/9 and 11/10),
            // so after the update is applied the model holds two features.
            var cellBytes = new[] { BuoyCell("0", 7, 9, "Buoy A", cell), BuoyCell("1", 11, 10, "Buoy B", cell) };
            if (encrypted)
            {
                // Both files are encrypted with the same key, CK1. The permit written below, valid
                // to 20991231, lets the cache decrypt them with the test HWID.
                cellBytes = new[] { S63TestData.EncryptCell(cellBytes[0], S63TestData.CK1), S63TestData.EncryptCell(cellBytes[1], S63TestData.CK1, "GB5X01NE.001") };
                File.WriteAllLines(Path.Combine(volume, "PERMIT.TXT"), new[] { ":DATE 20240101 12:00", ":VERSION 2", ":ENC", S63TestData.MakePermit("GB5X01NE", "20991231") + ",0,3,GB," });
            }
            var catalog = new System.Collections.Generic.List<CatalogRecord>();
            // Writes files 0..updates inclusive: updates 0 writes only the base cell, and 1 adds
            // GB5X01NE.001.
            for (int i = 0; i <= updates; i++)
            {
                // The layout is ENC_ROOT/GB/<cell>/3/<update>, mirroring the catalogue's FilePath,
                // for example GB\GB5X01NE\3\1\GB5X01NE.001.
                string folder = Path.Combine(volume, "ENC_ROOT", "GB", cell, "3", i.ToString());
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, cell + ".00" + i), cellBytes[i]);
                // The CRC is computed from the bytes actually written and formatted as eight
                // uppercase hex digits, so it matches the file on disk.
                catalog.Add(new CatalogRecord { FilePath = "GB\\" + cell + "\\3\\" + i + "\\" + cell + ".00" + i, Slat = 50.1, Wlon = -1.5, Nlat = 50.3, Elon = -1.2,
                    CRC = System.IO.Hashing.Crc32.HashToUInt32(cellBytes[i]).ToString("X8"), Comment = "EDTN=3,UPDN=" + i });
            }
            // Overwrites the catalogue from WriteExchangeSet with one that lists only the cell
            // files written here.
            using (var stream = File.Create(Path.Combine(volume, "ENC_ROOT", "CATALOG.031")))
                new S57CatalogWriter().WriteCatalogFile(stream, catalog);
            // The same manager is given to the loader and returned, so callers see the imported
            // rows on this instance.
            var db = new S57DBManager(folders);
            // Built as GlobeViewer.ImportS57 builds it.
            new ENCVolumeLoader(folders, db, "", false).ImportDiskVolume(volume, 0, null);
            return db;
        }

        [Fact]
        public void ImportedCellsStandWhereTheDatabasePoints()
        {
            var folders = new TestFolders(Directory.CreateTempSubdirectory().FullName);
            var db = ImportCellWithUpdate(folders);

            var cell = db.CreateS57Cell(db.GetAVCSByName("GB5X01NE"));
            // BaseFilePath points at a real file, so the import copied the cell to where the
            // database records it.
            Assert.True(File.Exists(cell.BaseFilePath));
            // The single update to apply is GB5X01NE.001.
            Assert.Single(cell.UpdatesToApply);
        }

        // Without SERIAL.ENC the set is no AVCS (which needs a permit to count as on board).
        [Fact]
        public void UnencryptedSetWithoutSerialIsUndefinedAndOnBoard()
        {
            var db = ImportCellWithUpdate(new TestFolders(Directory.CreateTempSubdirectory().FullName), serial: false);

            // The import should give exactly one cell; Single fails otherwise.
            var enc = db.ENCs.Single();
            Assert.Equal((long)ProductTypeEnum.UNDEFINED, enc.Product.ID);
            Assert.True(enc.IsOnBoard);
        }

        [Fact]
        public void StatusLineGivesTheServerIdFirstAndTheCDNumberSecond()
        {
            var record = new StatusRecord();
            // The first field "GB " has a trailing space, yet DataServerID comes out as "GB", so
            // the fields are trimmed.
            Assert.True(record.DecodeLine("GB ,GB664001,\"26-Jun-2008\", AVCS DVD  Issue No. 1  (Base )              , 20080626"));
            Assert.Equal("GB", record.DataServerID);
            Assert.Equal("GB664001", record.BaseCDNumber);
        }

        [Fact]
        public void LoadsTheImportedCellWithItsUpdateThroughTheCache()
        {
            var folders = new TestFolders(Directory.CreateTempSubdirectory().FullName);
            var db = ImportCellWithUpdate(folders);

            var cell = db.CreateS57Cell(db.GetAVCSByName("GB5X01NE"));
            var results = new System.Collections.Generic.List<S63ImportResult>();
            // The results list collects one S63ImportResult per file the cache processes.
            var model = new Drasavo.Data.IHO.Cache(new S63Value(folders.HWID), folders.RootFolder, false).GetModel(cell, results);

            Assert.All(results, r => Assert.Equal(S63ErrorCode.NoError, r.S63ErrorCode));
            // Two features: Buoy A from the base cell and Buoy B added by update 1.
            Assert.Equal(2, model.Features.Count);
            Assert.Equal(1, cell.ENC.LastUpdateNumberApplied);
        }

        [Fact]
        public void DecryptsAnImportedS63CellWithItsPermit()
        {
            var folders = new TestFolders(Directory.CreateTempSubdirectory().FullName);
            var db = ImportCellWithUpdate(folders, encrypted: true);
            var enc = db.GetAVCSByName("GB5X01NE");
            // The permit comes from PERMIT.TXT in the imported volume.
            Assert.True(enc.HasPermit);

            var model = new Drasavo.Data.IHO.Cache(new S63Value(folders.HWID), folders.RootFolder, false).GetModel(db.CreateS57Cell(enc));

            Assert.Equal(2, model.Features.Count);
            // S63Code is set on the ENC as a side effect of loading through the cache.
            Assert.Equal((int)S63ErrorCode.NoError, enc.S63Code);
        }

        [Fact]
        public void WritesAManualUpdateThatReadsBack()
        {
            var folders = new TestFolders(Directory.CreateTempSubdirectory().FullName);
            var db = ImportCellWithUpdate(folders);
            var cell = db.CreateS57Cell(db.GetAVCSByName("GB5X01NE"));
            var builder = new UpdateBuilder(db, new Drasavo.Data.IHO.Cache(new S63Value(folders.HWID), folders.RootFolder, false), cell);

            // Given in degrees; the encoded update stores them scaled by 10000000, as checked
            // below.
            var node = builder.CreatePoint(new Drasavo.IO.Spatial.GPoint(-1.25, 50.25));
            var wreck = builder.CreateFeature(GeometricPrimitive.Point);
            wreck.GeoObjectLabel = GeoObjectLabel.WRECKS;
            wreck.AddSpatialReference(node);
            // BuildDataset must run before EncodeDataset, which writes the file and returns its
            // path.
            builder.BuildDataset();
            string path = builder.EncodeDataset();

            S57ENCDataSet update;
            using (var stream = File.OpenRead(path))
                update = new S57Decoder().Decode(stream);
            // The decoded update carries update number "1".
            Assert.Equal("1", update.Identifier.UpdateNumber);
            Assert.Equal((int)GeoObjectLabel.WRECKS, update.FeatureRecords.Single().RecordId.ObjectLabel);
            var point = update.VectorRecords.Single().Coordinates2D.Single();
            // -1.25 × 10000000 = -12500000, and 50.25 × 10000000 = 502500000.
            Assert.Equal(-12500000, point.x);
            Assert.Equal(502500000, point.y);
            // The feature's only spatial pointer names the only vector record, so the link
            // survives encoding.
            Assert.Equal(update.VectorRecords.Single().RecordId.RecordIdentifier, update.FeatureRecords.Single().SpatialPointers.Single().Name);
        }

        // A correction (GB5X01NE.000m001 on a cell without automatic updates, numbered 0; .001m001
        // after one) is applied when the cell is loaded again, right after saving and after a restart.
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SavedManualUpdateComesBackWhenTheCellIsLoadedAgain(int updates)
        {
            var folders = new TestFolders(Directory.CreateTempSubdirectory().FullName);
            var db = ImportCellWithUpdate(folders, updates: updates);
            var cell = db.CreateS57Cell(db.GetAVCSByName("GB5X01NE"));
            var builder = new UpdateBuilder(db, new Drasavo.Data.IHO.Cache(new S63Value(folders.HWID), folders.RootFolder, false), cell);
            var wreck = builder.CreateFeature(GeometricPrimitive.Point);
            wreck.GeoObjectLabel = GeoObjectLabel.WRECKS;
            wreck.AddSpatialReference(builder.CreatePoint(new Drasavo.IO.Spatial.GPoint(-1.25, 50.25)));
            builder.BuildDataset();
            builder.EncodeDataset();
            // SaveUpdates records the correction in the database; without it a reopened database
            // would not find the file.
            builder.SaveUpdates();

            // A new manager over the same folders stands for a restart.
            var reopened = new S57DBManager(folders);
            // Checks both the cell object used to write the update and a cell created from the
            // reopened database.
            foreach (var loaded in new[] { cell, reopened.CreateS57Cell(reopened.GetAVCSByName("GB5X01NE")) })
                Assert.Contains(new Drasavo.Data.IHO.Cache(new S63Value(folders.HWID), folders.RootFolder, false).GetModel(loaded).Features,
                    f => f.GeoObjectLabel == GeoObjectLabel.WRECKS);
        }

        [Fact]
        public void CancelledCellIsRemovedByTheNextProductsFile()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var folders = new TestFolders(root);
            string volume = WriteExchangeSet(Path.Combine(root, "volume"));
            var db = new S57DBManager(folders);
            new ENCVolumeLoader(folders, db).ImportDiskVolume(volume, 0, null);
            Assert.Single(db.ENCs);

            // Rewrites PRODUCTS.TXT with a later date and edition 0 for the same cell, which this
            // test expects to cancel it.
            File.WriteAllLines(Path.Combine(volume, "INFO", "PRODUCTS.TXT"), new[]
            {
                ":DATE 20240112 12:00", ":VERSION 1", ":ENC",
                "GB5X01NE.000,20240112,0,20240112,0,,50.1,-1.5,50.3,-1.2,"
            });
            var loader = new Drasavo.Data.DownLoad.ENCDBLoader(db) { ProductType = ProductTypeEnum.AVCS };
            loader.ImportProducts(Path.Combine(volume, "INFO", "PRODUCTS.TXT"));

            // A fresh manager shows that the removal was saved.
            Assert.Empty(new S57DBManager(folders).ENCs);
            // The cancelled cell is recorded in Cancel.log in the database folder.
            Assert.Contains("GB5X01NE", File.ReadAllText(Path.Combine(folders.DatabaseFolder, "Cancel.log")));
        }

        [Fact]
        public void KeepsPermitsAndTheAccessLogAcrossReopening()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var folders = new TestFolders(root);
            var db = new S57DBManager(folders);
            var avcs = db.GetENCProduct(ProductTypeEnum.AVCS);
            var enc = db.AddedENCFromCatalogueRecord(new CatalogRecord { FilePath = "GB\\GB5X01NE\\3\\0\\GB5X01NE.000", Comment = "EDTN=3" }, avcs);
            // The permit line is the 8-character cell name, the 8-digit expiry date and 48 more
            // characters; the date gives the 2099-12-31 asserted below.
            db.AddPermit(new ENCPermit("GB5X01NE20991231" + new string('A', 48) + ",0,3,GB,"), avcs);
            db.LogENCAccess(enc, ENCAccessType.Read);
            // Two reads of the same cell add up to one log row with count 2, not two rows.
            db.LogENCAccess(enc, ENCAccessType.Read);
            // Without SaveChanges the reopened manager would see neither the permit nor the log.
            db.SaveChanges();

            var reopened = new S57DBManager(folders);
            var stored = reopened.GetAVCSByName("GB5X01NE");
            Assert.True(stored.HasPermit);
            Assert.Equal(new DateTime(2099, 12, 31), stored.Permit.ExpiryDate);
            Assert.Equal("GB5X01NE", reopened.FindPermit("GB5X01NE").Cell);
            Assert.Equal(2, reopened.ENCAccesLogs.Single().AccessCount);
            Assert.Single(reopened.PermittedENCs);

            // After the delete, a fresh manager must hold no cells.
            reopened.Delete(stored, true);
            Assert.Empty(new S57DBManager(folders).ENCs);
        }

        [Fact]
        public void CoverageOutlineIsStoredAndLimitsThePointTest()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var folders = new TestFolders(root);
            var db = new S57DBManager(folders);
            var enc = db.AddedENCFromCatalogueRecord(new CatalogRecord { FilePath = "GB\\GB5X01NE\\3\\0\\GB5X01NE.000", Slat = 50, Wlon = -2, Nlat = 51, Elon = -1 }, db.GetENCProduct(ProductTypeEnum.AVCS));
            // A triangle covering the south-west half of the cell.
            var triangle = new[] { new Drasavo.IO.Spatial.GPoint(-2, 50), new Drasavo.IO.Spatial.GPoint(-2, 51), new Drasavo.IO.Spatial.GPoint(-1, 50), new Drasavo.IO.Spatial.GPoint(-2, 50) };
            // The ring repeats its first point to close it, so four points are stored.
            db.UpdateGeomNoSave(enc, new[] { new Drasavo.IO.SHP.Shape(Drasavo.IO.SHP.ShapeType.Polygon, new[] { triangle }) });
            db.SaveChanges();

            var reopened = new S57DBManager(folders);
            var stored = reopened.GetAVCSByName("GB5X01NE");
            Assert.Equal(4, AbstractSQLDBManager.GetShapes(stored).Single().Points.Length);
            // The hypotenuse runs from (-2, 51) to (-1, 50), where longitude + latitude = 49. At
            // (-1.8, 50.2) the sum is 48.4, inside the triangle; at (-1.2, 50.8) it is 49.6,
            // outside it though still inside the cell's bounds.
            Assert.True(reopened.TestCellContains(stored, new Drasavo.IO.Spatial.GPoint(-1.8, 50.2)));
            Assert.False(reopened.TestCellContains(stored, new Drasavo.IO.Spatial.GPoint(-1.2, 50.8)));
            // The cell has no permit, so the point lookup for unpermitted cells finds it.
            Assert.Single(reopened.FindUnPermittedCellByPoint(new Drasavo.IO.Spatial.GPoint(-1.8, 50.2)));
        }

        [Fact]
        public void SubsetFindsACellByBoundsWithItsDefaultUsageRange()
        {
            // TopLeft (-2, 51) and BottomRight (-1, 50) give the cell's box; no usage range is
            // set.
            var enc = new Drasavo.Data.ENC.SQLDB.ENC(null, null, new ProductType(0, "AVCS")) { UsageBand = 5, TopLeft = new Drasavo.IO.Spatial.GPoint(-2, 51), BottomRight = new Drasavo.IO.Spatial.GPoint(-1, 50) };
            var subset = new ENCSubset(new IS57ENC[] { enc }, new ENCPermit[0], new S57Cell[0]);

            // The query box, -1.8 to -1.2 longitude and 50.2 to 50.8 latitude, lies inside that
            // box.
            Assert.Equal(new[] { enc.ID }, subset.FindByBounds(new Drasavo.IO.Spatial.GBounds(-1.8, 50.2, -1.2, 50.8)));
        }

        [Fact]
        public void ForcedCatalogueImportBindsAnExistingReferenceToItsCell()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var folders = new TestFolders(root);
            var db = new S57DBManager(folders);
            var product = db.GetENCProduct(ProductTypeEnum.AVCS);
            var update = new CatalogRecord { FilePath = "GB\\GB5X01NE\\3\\1\\GB5X01NE.001", Slat = 50, Wlon = -2, Nlat = 51, Elon = -1, CRC = "11223344", Comment = "EDTN=3,UPDN=1" };
            // The update's reference is stored before its cell exists, so it has no cell to point
            // to yet.
            db.AddEncFileReferenceFromCatalogueRecord(update, product);
            db.AddedENCFromCatalogueRecord(new CatalogRecord { FilePath = "GB\\GB5X01NE\\3\\0\\GB5X01NE.000", Slat = 50, Wlon = -2, Nlat = 51, Elon = -1 }, product);
            string catalog = Path.Combine(root, "CATALOG.031");
            using (var stream = File.Create(catalog))
                new S57CatalogWriter().WriteCatalogFile(stream, new[] { update }.ToList());
            var reader = new S57CatalogReader();
            reader.ReadCatalogFile(catalog);

            // The second argument forces the import even though the reference is already stored.
            new ENCDBLoader(db) { ProductType = ProductTypeEnum.AVCS }.ImportCatalog(reader, true);

            var reopened = new S57DBManager(folders);
            // After reopening, the existing .001 reference carries the cell's ID.
            Assert.Equal(reopened.GetAVCSByName("GB5X01NE").ID, reopened.GetAllENCReferences(product, "GB5X01NE.001").Single().ENCID);
        }
    }
}
