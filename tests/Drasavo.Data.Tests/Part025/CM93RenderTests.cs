/*
 * Tests the CM93 chart path using synthetic data from CM93DecodeTests and CM93LicenceTests, all
 * kept under a per-test temporary folder. MakeChartRoot writes an exchange set, a licence file and
 * a CM93.db discovery entry, and Display reads that database back through a licence-aware
 * CM93DataItemFactory. Display then wires a CM93CellManager with AutoLoad to a 400×400 test viewer
 * and refreshes one view over the cell. The remaining tests drive CM93Importer directly, from a
 * folder or a zip, and check either that the stored cell decodes or that a failed zip import
 * returns false and leaves an earlier set untouched.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Drasavo.Data.S52;
using Drasavo.Data.Tests.Part014;
using Drasavo.Data.Tests.Part026;
using Quamero.Data.CM93.OEMProcesses;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.CM93CellProvider;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part025
{
    /// <summary>
    /// AutoLoadedCellIsDrawnToPng sets the static GlobeViewTheme.RootFolder and
    /// ENCTheme.ActiveTheme, so this class shares the ENCTheme collection and xUnit will not run it
    /// in parallel with other classes in that collection.
    /// </summary>
    [Collection("ENCTheme")]
    public class CM93RenderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder here.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "cm93render-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The recursive delete removes the chart root, the database, the imported sets and any
            // zip the test wrote.
            Directory.Delete(work, true);
        }

        /// <summary>
        /// The chart root as an import leaves it: the set's dictionary and .C00 cell, a licence
        /// naming the cell (another system's id, as in the licence tests) and CM93.db listing it.
        /// </summary>
        string MakeChartRoot(bool licensed, string fileName = "TEST0001.C00")
        {
            // Each of the tests that use this method runs it once, so the chart root is always
            // work/CM93.
            var cm93Root = Path.Combine(work, "CM93");
            var setDir = Path.Combine(cm93Root, CM93Paths.ExchangeSetsDir, "CM93TEST");
            Directory.CreateDirectory(setDir);
            File.WriteAllBytes(Path.Combine(setDir, "CM93_3.DCT"), CM93DecodeTests.MakeDictionary());
            var cellPath = Path.Combine(setDir, "TEST0001.C00");
            // The cell file is always TEST0001.C00. The fileName argument only changes the name
            // stored in the discovery entry.
            File.WriteAllBytes(cellPath, CM93DecodeTests.MakeCell(5050000, 1230000, 123));
            Directory.CreateDirectory(Path.Combine(cm93Root, CM93Paths.LicencesDir));
            // The licence header names a different system id. The TEST0001=LICA line is written
            // only when licensed is true, and CellWithoutLicenceIsNotLoaded relies on its absence
            // to get no cells.
            File.WriteAllText(Path.Combine(cm93Root, CM93Paths.LicencesDir, "CM93TEST.12.usr"),
                "[OTHER-SYSTEM quamero0000 0001]\nCD-ROM ID=CM93TEST.12.3\nExpired=12.2099\n" + (licensed ? "TEST0001=LICA\n" : ""));

            var db = new S100_DatabaseManager(work);
            db.AddSegment(new DatabaseSegment(new S100_DatabaseReadWriter(Path.Combine(cm93Root, CM93Paths.DbName)), null, "CM93"));
            // The coverage spans 0° to 1° on both axes, which contains the small view that Display
            // sets.
            var coverage = new S100_Extent { westBoundLongitude = 0, eastBoundLongitude = 1, southBoundLatitude = 0, northBoundLatitude = 1 };
            // The entry records the real cell path, with IntendedUsage 3 and display scales 200000
            // and 90000.
            db.AddDiscoveryItem(new CM93DatasetDiscovery
            {
                ProductSpecification = new S100_ProductSpecification { Name = "CM93TEST", ProductIdentifier = "CM93", Version = "3" },
                FileName = fileName,
                FilePath = cellPath,
                IntendedUsage = 3,
                Purpose = "",
                DataCoverage = new S100_DataCoverage { Bounds = coverage, LineString = coverage.GetLineString(), MinimumDisplayScale = 200000, MaximumDisplayScale = 90000 }
            });
            // Saving writes CM93.db to disk, so the fresh segment that Display opens on the same
            // file can find the entry.
            db.Save();
            return cm93Root;
        }

        /// <summary>
        /// Joins the display as GlobeViewer.InitialiseCM93ENCDisplay does (no OEM config: the cell
        /// is clear) and refreshes one frame over the cell.
        /// </summary>
        async Task<CM93CellManager> Display(TestGlobeViewer viewer, string cm93Root)
        {
            // Licences are read again from the chart root, so Display sees whatever licence file
            // MakeChartRoot wrote.
            var licenceManager = CM93Licences.FindLicences(cm93Root);
            // The same licence manager goes to both the item factory and, below, the cache.
            var segment = new DatabaseSegment(new S100_DatabaseReadWriter(Path.Combine(cm93Root, CM93Paths.DbName)), new CM93DataItemFactory(licenceManager), "CM93");
            var dbManager = new S100_DatabaseManager(work);
            dbManager.AddSegment(segment);
            // The segment is loaded before the cell manager is built over dbManager.
            await segment.Load(dbManager);
            var cache = new CM93Cache(null, licenceManager, cm93Root);
            var manager = new CM93CellManager(viewer.GlobeController, cache, dbManager, new S52Options());
            manager.AutoLoad = true;

            // The view covers roughly 0.47° to 0.54° on one axis and 0.09° to 0.16° on the other,
            // around the landmark node at 0.505, 0.123.
            viewer.GlobeController.SetView(new GlobeData.Bounds(0.47f, 0.16f, 0.54f, 0.09f));
            // The refresh runs after SetView so that the frame covers the new view.
            viewer.GlobeController.GlobePresenter.RefreshLayers();
            return manager;
        }

        [Fact]
        public async Task AutoLoadedCellIsDrawnToPng()
        {
            var cm93Root = MakeChartRoot(true);
            // Theme files are looked up under a throwaway temporary folder.
            GlobeViewTheme.RootFolder = Path.Combine(Path.GetTempPath(), "drasavo029");
            global::Quamero.SkiaUI.S57ENCProvider.ENCTheme.ActiveTheme = "DayBrightTheme";
            var viewer = new TestGlobeViewer(400, 400);

            var manager = await Display(viewer, cm93Root);

            var presenter = viewer.GlobeController.GlobePresenter;
            // The surface takes the presenter's size, 400×400 for this viewer.
            var info = new SKImageInfo((int)presenter.ViewWidth, (int)presenter.ViewHeight, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            await viewer.Canvas.Render(surface, info);
            using var png = surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100);
            // The PNG is only saved for inspection. The assertions read the decoded bitmap
            // instead.
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "drasavo025-cm93.png"), png.ToArray());
            using var bitmap = SKBitmap.Decode(png.ToArray());

            // Provider key 3 matches the IntendedUsage of 3 stored in the discovery entry.
            Assert.Single(manager.LayerProviders[3].Cells);
            // The landmark's symbol is drawn around its node (0.505° E, 0.123° N).
            var p = presenter.GetPixelPoint(new Drasavo.IO.Spatial.GPoint(0.505, 0.123));
            // This counts every non-transparent pixel in a 20×20 px square centred on the node. A
            // single drawn pixel is enough to pass.
            int drawn = 0;
            for (int x = (int)p.X - 10; x < p.X + 10; x++)
                for (int y = (int)p.Y - 10; y < p.Y + 10; y++)
                    if (bitmap.GetPixel(x, y).Alpha > 0)
                        drawn++;
            Assert.True(drawn > 0);
        }

        // An unencrypted exchange set (its cell in the C01X01.DAT blob) imported by CM93Importer
        // decodes from the path the importer stored. The system id and user key are this machine's
        // identity for the importer, no cell licence.
        [Fact]
        public async Task ImportedCellDecodesFromTheBlob()
        {
            var set = Path.Combine(work, "set");
            Directory.CreateDirectory(set);
            var cell = CM93DecodeTests.MakeCell(5050000, 1230000, 123);
            // The blob holds 16 bytes of padding followed by the cell, and the catalogue below
            // records offset 16 and the cell's length.
            File.WriteAllBytes(Path.Combine(set, "C01X01.DAT"), new byte[16].Concat(cell).ToArray());
            File.WriteAllBytes(Path.Combine(set, "CM93_3.CAT"), CM93DecodeTests.MakeCatalogue(16, (uint)cell.Length));
            // The coverage file is empty here, while WriteCutShortSet writes a single byte
            // instead.
            File.WriteAllBytes(Path.Combine(set, "CM93_3.COV"), new byte[0]);
            File.WriteAllBytes(Path.Combine(set, "CM93_3.ARE"), CM93LicenceTests.MakeAreas("Zone 0 North"));
            File.WriteAllBytes(Path.Combine(set, "CM93_3.DCT"), CM93DecodeTests.MakeDictionary());
            // The _ID text gives the base name, CM93ES, which is also the folder name the zip
            // tests use.
            File.WriteAllText(Path.Combine(set, "CM93_3._ID"), "[ID]\nBaseName=CM93ES\nIssueNumber=12\nVersion=3.1\n");
            var cm93Root = Path.Combine(work, "CM93");
            var licenceManager = CM93Licences.FindLicences(cm93Root);
            var db = new S100_DatabaseManager(work);
            // The OEM config is read from an in-memory key that carries only the system id and the
            // user key.
            var config = OEMConfig.InitialiseFromKey(new MemoryStream(Encoding.ASCII.GetBytes("[User]\nSystemID=quamero test 0001\nUserKey=KEY\n")));
            var cache = new CM93Cache(null, licenceManager, cm93Root);

            // Importing from a folder is expected to report success with this complete set.
            Assert.True(await new CM93Importer(db, config, cm93Root, licenceManager, cache).Import(set, db));

            // The import should leave exactly one CM93 discovery entry, and it is cast back to get
            // the stored path.
            var ds = (CM93DatasetDiscovery)db.S100DataDictionary["CM93"].Values.Single();
            // Decoding from the stored path should yield the single feature that MakeCell writes.
            Assert.Single(cache.GetModel(new CM93CellInfo(ds)).Features);
        }

        // A zip of the set whose coverage file is cut short, so its import fails.
        static void WriteCutShortSet(string zip)
        {
            // Create mode writes a new archive and fails if the folder is missing, so callers must
            // create work first.
            using (var archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create))
            {
                archive.CreateEntry("CM93ES/");
                void Add(string name, byte[] content)
                {
                    // ZipArchive in Create mode allows only one open entry at a time. The using
                    // declaration closes each entry stream before the next CreateEntry call.
                    using var stream = archive.CreateEntry("CM93ES/" + name).Open();
                    stream.Write(content, 0, content.Length);
                }
                var cell = CM93DecodeTests.MakeCell(5050000, 1230000, 123);
                Add("C01X01.DAT", new byte[16].Concat(cell).ToArray());
                Add("CM93_3.CAT", CM93DecodeTests.MakeCatalogue(16, (uint)cell.Length));
                // A one-byte coverage file is what makes the import fail.
                Add("CM93_3.COV", new byte[1]);
                Add("CM93_3.ARE", CM93LicenceTests.MakeAreas("Zone 0 North"));
                Add("CM93_3.DCT", CM93DecodeTests.MakeDictionary());
                Add("CM93_3._ID", Encoding.ASCII.GetBytes("[ID]\nBaseName=CM93ES\nIssueNumber=12\nVersion=3.1\n"));
            }
        }

        // A first zip import of a set whose coverage file is cut short: there is no earlier copy to
        // put back, so the import reports false.
        [Fact]
        public void FailedFirstZipImportReturnsFalse()
        {
            var zip = Path.Combine(work, "set.zip");
            // The folder is created before the zip, because ZipFile.Open will not create it.
            Directory.CreateDirectory(work);
            WriteCutShortSet(zip);
            var cm93Root = Path.Combine(work, "CM93");
            var licenceManager = CM93Licences.FindLicences(cm93Root);
            var db = new S100_DatabaseManager(work);
            var config = OEMConfig.InitialiseFromKey(new MemoryStream(Encoding.ASCII.GetBytes("[User]\nSystemID=quamero test 0001\nUserKey=KEY\n")));
            var importer = new CM93Importer(db, config, cm93Root, licenceManager, new CM93Cache(null, licenceManager, cm93Root));

            // With no earlier copy of CM93ES to put back, the importer is expected to report
            // false.
            Assert.False(importer.ImportFromZip(zip, db));
        }

        // A zip import over an earlier copy of the set fails on its cut-short coverage file: the
        // earlier copy is put back as it was, without the files of the failed import.
        [Fact]
        public void FailedZipImportPutsBackTheEarlierSetWithoutTheNewFiles()
        {
            var cm93Root = Path.Combine(work, "CM93");
            var setDir = Path.Combine(cm93Root, CM93Paths.ExchangeSetsDir, "CM93ES");
            // Creating setDir also creates work, so the zip can be written under it.
            Directory.CreateDirectory(setDir);
            // This marker file stands for the earlier copy of the set.
            File.WriteAllText(Path.Combine(setDir, "OLD.TXT"), "old");
            var zip = Path.Combine(work, "set.zip");
            WriteCutShortSet(zip);
            var licenceManager = CM93Licences.FindLicences(cm93Root);
            var db = new S100_DatabaseManager(work);
            var config = OEMConfig.InitialiseFromKey(new MemoryStream(Encoding.ASCII.GetBytes("[User]\nSystemID=quamero test 0001\nUserKey=KEY\n")));
            var importer = new CM93Importer(db, config, cm93Root, licenceManager, new CM93Cache(null, licenceManager, cm93Root));

            Assert.False(importer.ImportFromZip(zip, db));
            // Only the marker file should remain, with none of the six files from the zip.
            Assert.Equal(new[] { "OLD.TXT" }, Directory.GetFiles(setDir).Select(Path.GetFileName));
        }

        // S100_DatasetDiscovery.Map names the cell after its file name without the extension.
        [Fact]
        public async Task EntryWithoutExtensionLoads()
        {
            // The discovery entry is named TEST0001, while the file on disk keeps its .C00
            // extension.
            var manager = await Display(new TestGlobeViewer(400, 400), MakeChartRoot(true, "TEST0001"));

            Assert.Single(manager.LayerProviders[3].Cells);
        }

        [Fact]
        public async Task CellWithoutLicenceIsNotLoaded()
        {
            // The licence file names the set but not the cell.
            var manager = await Display(new TestGlobeViewer(400, 400), MakeChartRoot(false));

            // No layer provider may hold a cell, whatever its key.
            Assert.All(manager.LayerProviders.Values, provider => Assert.Empty(provider.Cells));
        }
    }
}
