/*
 * Tests the S-100 dataset database that S100_DatabaseManager keeps under a scratch folder,
 * covering catalogue import, lookup by bounds, point, leg and cell name, removal, support files
 * surviving a save and reload, and binary storage of curves and compiled cells. Each test builds
 * its own manager over the folder made in the constructor and deleted in Dispose. Spatial searches
 * run on S100_DatasetDiscovery entries made by GetOrCreate and given a coverage box by hand.
 * FindByBounds returns an entry only once GetBaseFilePath names an existing file. The point and
 * leg searches find entries without one.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using Quamero.Data.S101;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// The S-100 dataset database: a catalogue imported through S100Importer, datasets found by
    /// bounds (only those on board) and removed.
    /// </summary>
    public class S100DatabaseManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own uniquely named
        /// folder, and Dispose deletes it with everything in it.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "s100db-" + Guid.NewGuid().ToString("N"));

        public S100DatabaseManagerTests()
        {
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        [Fact]
        public async Task ImportsAFeatureCatalogueIntoItsProductFolder()
        {
            var db = new S100_DatabaseManager(work);
            db.AddImporter(new S100Importer(work, db));
            string source = Path.Combine(work, "catalogue.xml");
            // The shared S-101 catalogue becomes an S-104 one because only the productId element
            // holds exactly ">S-101<". The name element reads "S-101 test", so the replacement
            // leaves it alone.
            File.WriteAllText(source, S101CatalogueTests.FeatureCatalogue.Replace(">S-101<", ">S-104<"));

            Assert.True(await db.Import(source));

            // The import stores the catalogue under S100, in a folder named by the catalogue's
            // product id and not by the source file's name.
            Assert.True(File.Exists(Path.Combine(work, "S100", "S-104", "FeatureCatalog.xml")));
            // A missing source makes Import return false rather than throw.
            Assert.False(await db.Import(Path.Combine(work, "absent.txt")));
        }

        [Fact]
        public void FindsOnBoardDatasetsByBoundsAndRemovesThem()
        {
            var db = new S100_DatabaseManager(work);
            S100_DatasetDiscovery ds = db.GetOrCreate("104TEST.h5", "S-104");
            ds.DataCoverage = new S100_DataCoverage { Bounds = S100_Extent.Create(new GBounds(-1.0, 50.0, -0.7, 50.2)) };
            // This search box overlaps the coverage only in the strip between latitudes 50.1 and
            // 50.2.
            var search = new GBounds(-0.9, 50.1, -0.8, 50.3);

            // Not on board until its file is in the S100 folder.
            Assert.Empty(db.FindByBounds(new[] { "S-104" }, search));
            // The folder under the base path may not exist yet, so it is created before the empty
            // file is written. An empty file is enough to count as on board.
            Directory.CreateDirectory(Path.GetDirectoryName(db.GetBaseFilePath(ds)));
            File.WriteAllText(db.GetBaseFilePath(ds), "");

            Assert.Contains(ds, db.FindByBounds(new[] { "S-104" }, search));
            Assert.Empty(db.FindByBounds(new[] { "S-104" }, new GBounds(10, 10, 11, 11)));
            // FromCellName takes the product and the file name joined by a slash.
            Assert.Same(ds, db.FromCellName("S-104/104TEST.h5"));

            // Removal clears both the bounds lookup and the cell-name lookup, as the next two
            // asserts show.
            db.Remove(ds);
            Assert.Empty(db.FindByBounds(new[] { "S-104" }, search));
            Assert.Null(db.FromCellName("S-104/104TEST.h5"));
        }

        // A leg 0.02 degrees north of the coverage box passes within a 2 NM (3704 m) proximity.
        [Fact]
        public void FindsCoveragePassingWithinTheProximityOfALeg()
        {
            var db = new S100_DatabaseManager(work);
            S100_DatasetDiscovery ds = db.GetOrCreate("104TEST.h5", "S-104");
            ds.DataCoverage = new S100_DataCoverage { Bounds = S100_Extent.Create(new GBounds(-1.0, 50.0, -0.7, 50.2)) };

            // 0.02 degrees of latitude is about 2224 m, about 1.2 NM, so it falls inside 3704 m.
            // The leg at 50.3 lies 0.1 degrees, about 11 km, north and is not found. No file is
            // written here, so this search does not need the dataset on board.
            Assert.Contains(ds, db.FindByIntersect(new[] { "S-104" }, new GPoint(-0.9, 50.22), new GPoint(-0.8, 50.22), 3704));
            Assert.Empty(db.FindByIntersect(new[] { "S-104" }, new GPoint(-0.9, 50.3), new GPoint(-0.8, 50.3), 3704));
        }

        // An entry made by GetOrCreate has no coverage yet: point and route searches pass over it.
        [Fact]
        public void SearchesSkipAnEntryWithoutCoverage()
        {
            var db = new S100_DatabaseManager(work);
            S100_DatasetDiscovery ds = db.GetOrCreate("104TEST.h5", "S-104");
            ds.DataCoverage = new S100_DataCoverage { Bounds = S100_Extent.Create(new GBounds(-1.0, 50.0, -0.7, 50.2)) };
            // This second entry gets no DataCoverage at all.
            db.GetOrCreate("104NONE.h5", "S-104");

            // Comparing with a one-element array shows the uncovered entry is neither returned nor
            // made to fail the search.
            Assert.Equal(new[] { ds }, db.FindByPoint(new[] { "S-104" }, new GPoint(-0.9, 50.1)));
            Assert.Equal(new[] { ds }, db.FindByIntersect(new[] { "S-104" }, new GPoint(-0.9, 50.1), new GPoint(-0.8, 50.1)));
        }

        // A circle segment reads back with its radius, and the next curve from the right place.
        [Fact]
        public void CurveWithACircleSegmentReadsBackAsWritten()
        {
            var circle = new GM_CircleByCenterPoint { Radius = 0.5f };
            // The circle's single control point goes under the topology indicator for beginning
            // and end.
            circle.ControlPoints[TopologyIndicator.BeginingAndEnd] = new GM_Point(-1.0f, 50.0f);
            var written = new GM_CompositeCurve();
            written.Curves.Add(new GM_Curve { Curve_Segment = circle });
            written.Curves.Add(new GM_Curve { Boundary = { new GM_Point(-0.9f, 50.1f) } });
            var stream = new MemoryStream();
            written.Write(new BinaryWriter(stream));
            // The reader must start from the first byte the writer produced.
            stream.Position = 0;
            var read = new GM_CompositeCurve();
            read.Read(new BinaryReader(stream));

            Assert.Equal(0.5f, Assert.IsType<GM_CircleByCenterPoint>(read.Curves[0].Curve_Segment).Radius);
            // The second curve's boundary point only reads back right if the reader used up
            // exactly the bytes the circle segment wrote.
            Assert.Equal(50.1f, read.Curves[1].Boundary[0].Y);
        }

        // A save after a load writes the support files the load handed to the manager.
        [Fact]
        public async Task SaveAfterLoadKeepsTheSupportFiles()
        {
            var db = new S100_DatabaseManager(work);
            // The segment stores S-104 data in S100.db under the work folder. The null argument is
            // kept as written.
            db.AddSegment(new DatabaseSegment(new S100_DatabaseReadWriter(Path.Combine(work, "S100", "S100.db")), null, "S-104"));
            var file = new S100_SupportFile { FileName = "README.TXT", RevisionStatus = "new", EditionNumber = "1", DataType = "text", DigitalSignatureReference = "" };
            file.SupportFileSpecification = new S100_SupportFileSpecification { Name = "S-100", Version = "5.0" };
            db.S100_SupportFilesDictionary["S-104"] = new ConcurrentDictionary<string, S100_SupportFile> { ["README.TXT"] = file };
            // The first save and reload put the support file into the database and back into the
            // dictionary.
            db.Save();
            await db.Reload();

            // Checking before the second reload shows that Save keeps the in-memory dictionary it
            // was handed.
            db.Save();
            Assert.True(db.S100_SupportFilesDictionary["S-104"].ContainsKey("README.TXT"));
            await db.Reload();
            Assert.True(db.S100_SupportFilesDictionary["S-104"].ContainsKey("README.TXT"));
        }

        // A compiled cell file cut short reads as no model, not as a partly read one.
        [Fact]
        public void TruncatedCellFileLoadsAsNoModel()
        {
            string file = Path.Combine(work, "101TEST.senc");
            S100_DatabaseReadWriter.Save(new S101ENCDataModel(new S100FeatureCatalogue()) { DatasetTitle = "Test cell" }, file);
            byte[] bytes = File.ReadAllBytes(file);
            // The range bytes[..^4] drops the last four bytes, so the file ends partway through
            // what Save wrote.
            File.WriteAllBytes(file, bytes[..^4]);

            // Load returns null for the cut file instead of a model built from the bytes it could
            // read.
            Assert.Null(new S100_DatabaseReadWriter(Path.Combine(work, "S100", "S100.db")).Load(file, new S100FeatureCatalogue()));
        }
    }
}
