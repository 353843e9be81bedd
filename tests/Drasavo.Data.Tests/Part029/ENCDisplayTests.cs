/*
 * Draws a chart cell that is built in memory through the full ENC display path and checks the
 * resulting pixels. ChartCell encodes a land box, a shallow depth-area box, a cardinal buoy and an
 * underwater rock. ImportChart wraps that cell in an exchange-set volume (serial, PRODUCTS.TXT,
 * catalogue with CRC, and optionally S-63 encryption with a permit) and imports it into a new
 * database. LoadChart opens an ENCManager over that database on a 400×400 test viewer framed on
 * the cell. Draw renders to a bitmap, and At and Near map geographic points to pixels so they can
 * be compared with theme colours. Tests that change the static ENCTheme take ThemeLock.Gate and
 * share the xUnit "ENCTheme" collection, so they do not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.S52;
using Drasavo.Data.S57;
using Drasavo.Data.Tests.Part026;
using Feature = Drasavo.Data.IHO.Feature;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using Xunit;
using TestFolders = Drasavo.Data.Tests.Part002.ENCDatabaseTests.TestFolders;

namespace Drasavo.Data.Tests.Part029
{
    [Collection("ENCTheme")]
    public class ENCDisplayTests
    {
        const string Cell = "GB5X01NE";
        /// <summary>
        /// The buoy lies between the two boxes (land ends at -1.35, the depth area starts at
        /// -1.30). The rock lies north of the depth area but still inside the cell's bounds.
        /// </summary>
        static readonly GPoint Buoy = new GPoint(-1.325, 50.27);
        static readonly GPoint Rock = new GPoint(-1.225, 50.28);

        /// <summary>
        /// Scales degrees to whole numbers at 1e7 per degree, rounded; for example, -1.325 becomes
        /// -13250000.
        /// </summary>
        static GPoint S57(double lon, double lat) => new GPoint(Math.Round(lon * 1e7), Math.Round(lat * 1e7));

        // A closed box: one connected node at its south-west corner and one edge round it (clockwise).
        internal static ulong Box(S57ENCDataSet dataSet, uint id, double west, double south, double east, double north)
        {
            // Each box uses two consecutive ids, node id and edge id + 1, which is why the callers
            // pass 1 and 3.
            var node = new S57VectorRecord(RecordName.VectorConnectedNode, id);
            node.AddCoordinates2D(new S57CoordinateField2D(new[] { S57(west, south) }));
            dataSet.AddVector(node);
            var edge = new S57VectorRecord(RecordName.VectorEdge, id + 1);
            // Both pointers name the same node, so the edge starts and ends at the south-west
            // corner and closes the ring.
            edge.AddVectorPointers(new[]
            {
                new VectorPointer(node.RecordId.RecordIdentifier, TopologyIndicator.BeginningNode),
                new VectorPointer(node.RecordId.RecordIdentifier, TopologyIndicator.EndNode)
            });
            // Only the three inner corners are listed; with the node at both ends the ring runs
            // SW, NW, NE, SE and back to SW.
            edge.AddCoordinates2D(new S57CoordinateField2D(new[] { S57(west, north), S57(east, north), S57(east, south) }));
            dataSet.AddVector(edge);
            return edge.RecordId.RecordIdentifier;
        }

        internal static void AddFeature(S57ENCDataSet dataSet, uint id, GeometricPrimitive prim, byte group, ushort objl, ulong spatial, params IHOAttrValue[] attributes)
        {
            var feature = new S57FeatureRecord(new S57FeatureRecordIdentifierField(id, prim, group, objl));
            // The object identifier reuses the feature id, so each of the four features gets a
            // distinct one.
            feature.ObjectIdentifierField = new S57FeatureRecordObjectIdentifierField(540, id, 1);
            // Attributes are added only when some are given, so the land box and the buoy carry
            // none.
            if (attributes.Length > 0) feature.AddAttributes(attributes);
            feature.AddSpatialPointers(new[] { new SpatialPointer(spatial) });
            dataSet.AddFeature(feature);
        }

        // A cell with land (west box), a shallow depth area (east box) and a cardinal buoy.
        static byte[] ChartCell()
        {
            var dataSet = new S57ENCDataSet();
            dataSet.DataSetGeneralInformationRecord = new S57DataSetGeneralInformationRecord(1);
            var id = dataSet.DataSetGeneralInformationRecord.DataSetIdentification;
            // The name, edition "1" and update "0" must agree with the PRODUCTS.TXT row, the "1\0"
            // folder and the "EDTN=1,UPDN=0" catalogue comment written by ImportChart.
            id.DataSetName = Cell + ".000";
            id.EditionNumber = "1";
            id.UpdateNumber = "0";
            id.IssueDate = "20240102";
            dataSet.DataSetGeographicReferenceRecord = new S57DataSetGeographicReferenceRecord(new S57DataSetParameterField(2) { CompilationScale = 22000 });
            AddFeature(dataSet, 20, GeometricPrimitive.Area, 1, (ushort)GeoObjectLabel.LNDARE, Box(dataSet, 1, -1.45, 50.15, -1.35, 50.25));
            // The depth area carries two attributes with the values "0" and "5"; the display tests
            // expect it in the DEPVS colour.
            AddFeature(dataSet, 21, GeometricPrimitive.Area, 1, (ushort)GeoObjectLabel.DEPARE, Box(dataSet, 3, -1.30, 50.15, -1.20, 50.25),
                new IHOAttrValue(87, "0"), new IHOAttrValue(88, "5"));
            // The isolated nodes take ids 9 and 10, clear of ids 1 to 4 used by the two boxes.
            var node = new S57VectorRecord(RecordName.VectorIsolatedNode, 9);
            node.AddCoordinates2D(new S57CoordinateField2D(new[] { S57(Buoy.x, Buoy.y) }));
            dataSet.AddVector(node);
            AddFeature(dataSet, 22, GeometricPrimitive.Point, 2, (ushort)GeoObjectLabel.BOYCAR, node.RecordId.RecordIdentifier);
            var rock = new S57VectorRecord(RecordName.VectorIsolatedNode, 10);
            rock.AddCoordinates2D(new S57CoordinateField2D(new[] { S57(Rock.x, Rock.y) }));
            dataSet.AddVector(rock);
            AddFeature(dataSet, 23, GeometricPrimitive.Point, 2, (ushort)GeoObjectLabel.UWTROC, rock.RecordId.RecordIdentifier, new IHOAttrValue(187, "3"));
            var stream = new MemoryStream();
            // Encodes the dataset as base-cell bytes into memory; no file is written here.
            new BaseCellEncoder(dataSet).Encode(new BinaryWriter(stream));
            return stream.ToArray();
        }

        // Imports the cell as an exchange set into a new database.
        static S57DBManager ImportChart(TestFolders folders, string permitExpiry = null)
        {
            string volume = Path.Combine(folders.RootFolder, "volume");
            // Builds the volume layout: an INFO folder holding PRODUCTS.TXT, and an ENC_ROOT
            // folder holding the cell and CATALOG.031.
            Directory.CreateDirectory(Path.Combine(volume, "INFO"));
            Part002.ENCDatabaseTests.WriteSerial(volume, "AVCS");
            File.WriteAllLines(Path.Combine(volume, "INFO", "PRODUCTS.TXT"), new[]
            {
                ":DATE 20240105 12:00", ":VERSION 1", ":ENC", Cell + ".000,20240102,1,20240105,0,,50.1,-1.5,50.3,-1.2,"
            });
            byte[] cell = ChartCell();
            // Only when a permit expiry is given is the cell encrypted and a PERMIT.TXT written,
            // so the same chart can be loaded plain or as S-63.
            if (permitExpiry != null)
            {
                // An S-63 cell with its permit for this HW_ID.
                cell = Part002.S63TestData.EncryptCell(cell, Part002.S63TestData.CK1, Cell + ".000");
                File.WriteAllLines(Path.Combine(volume, "PERMIT.TXT"), new[] { ":DATE 20240101 12:00", ":VERSION 2", ":ENC", Part002.S63TestData.MakePermit(Cell, permitExpiry) + ",0,1,GB," });
            }
            // This folder path must match the catalogue FilePath, which uses backslashes.
            string folder = Path.Combine(volume, "ENC_ROOT", "GB", Cell, "1", "0");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, Cell + ".000"), cell);
            using (var stream = File.Create(Path.Combine(volume, "ENC_ROOT", "CATALOG.031")))
                new S57CatalogWriter().WriteCatalogFile(stream, new List<CatalogRecord>
                {
                    new CatalogRecord { FilePath = "GB\\" + Cell + "\\1\\0\\" + Cell + ".000", Slat = 50.1, Wlon = -1.5, Nlat = 50.3, Elon = -1.2,
                        CRC = System.IO.Hashing.Crc32.HashToUInt32(cell).ToString("X8"), Comment = "EDTN=1,UPDN=0" }
                });
            var db = new S57DBManager(folders);
            // The import must report NoError; after that a new S57DBManager is opened on the same
            // folders and returned.
            Assert.Equal(S63ErrorCode.NoError, new ENCVolumeLoader(folders, db).ImportDiskVolume(volume, 0, null));
            return new S57DBManager(folders);
        }

        // With folders, the database of an earlier run is opened again (a restart) instead of importing.
        static (TestGlobeViewer viewer, ENCManager manager, S57DBManager db) LoadChart(string permitExpiry = null, TestFolders folders = null, bool useSenc = false)
        {
            // The theme root must point at a temp folder before the viewer and manager are built.
            GlobeViewTheme.RootFolder = Path.Combine(Path.GetTempPath(), "drasavo029");
            // Without folders the chart is imported into a fresh temp directory. With folders, the
            // database of that earlier run is opened again.
            var db = folders != null ? new S57DBManager(folders) : ImportChart(new TestFolders(Directory.CreateTempSubdirectory().FullName), permitExpiry);
            // The folders are read back from the database, so both branches supply the same HWID
            // to the S63Value used for decryption.
            folders = (TestFolders)db.VolumeLoader;
            var viewer = new TestGlobeViewer(400, 400);
            var manager = new ENCManager(viewer.GlobeController, db, new S63Value(folders.HWID), useSenc);
            manager.SetQueryPresenter(viewer.GlobeController.GlobePresenter);
            manager.AddLayers();
            // AutoLoad is turned off before the cell is added by hand; the display tests then
            // expect exactly one loaded model.
            manager.AutoLoad = false;
            manager.AddCell(db.GetAVCSByName(Cell));
            // The bounds (west, north, east, south) equal the cell's own extent, so the whole cell
            // fills the 400-pixel view.
            viewer.GlobeController.SetView(new GlobeData.Bounds(-1.5f, 50.3f, -1.2f, 50.1f));
            return (viewer, manager, db);
        }

        static SKBitmap Draw(TestGlobeViewer viewer, string name)
        {
            var presenter = viewer.GlobeController.GlobePresenter;
            // The layers are refreshed first so the render picks up the current theme and cells.
            presenter.RefreshLayers();
            var info = new SKImageInfo((int)presenter.ViewWidth, (int)presenter.ViewHeight, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            // The render is asynchronous; waiting keeps the snapshot from being taken before
            // drawing finishes.
            viewer.Canvas.Render(surface, info).Wait();
            using var image = surface.Snapshot();
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            // A PNG copy is saved to the temp folder for inspection. The returned bitmap is
            // decoded from that lossless PNG, and the caller must dispose it.
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), name), png.ToArray());
            return SKBitmap.Decode(png.ToArray());
        }

        static SKColor At(SKBitmap bitmap, TestGlobeViewer viewer, double lon, double lat)
        {
            Vector2 p = viewer.GlobeController.GlobePresenter.GetPixelPoint(new GPoint(lon, lat));
            // The fractional pixel point is rounded to the nearest pixel.
            return bitmap.GetPixel((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }

        /// <summary>
        /// Scans a square of (2 × radius + 1) pixels on each side, 41 × 41 by default, clipped to
        /// the bitmap, for a pixel exactly equal to the colour. Blended edge pixels never match, so
        /// a symbol passes only if at least one of its pixels has the exact colour.
        /// </summary>
        static bool Near(SKBitmap bitmap, TestGlobeViewer viewer, GPoint at, SKColor colour, int radius = 20)
        {
            Vector2 p = viewer.GlobeController.GlobePresenter.GetPixelPoint(at);
            for (int x = (int)p.X - radius; x <= p.X + radius; x++)
                for (int y = (int)p.Y - radius; y <= p.Y + radius; y++)
                    if (x >= 0 && y >= 0 && x < bitmap.Width && y < bitmap.Height && bitmap.GetPixel(x, y) == colour)
                        return true;
            return false;
        }

        /// <summary>
        /// Brush returns a factory, and invoking it reads the theme that is active at that moment,
        /// so this must run after ActiveTheme is set.
        /// </summary>
        static SKColor Themed(S52Brush brush) => ENCTheme.Brush(brush)().Color;

        [Fact]
        public void CellFromTheDatabaseIsDrawnWithLandDepthAreaAndSymbolInThemeColours()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                var (viewer, manager, _) = LoadChart();
                // These are captured under the day theme, so the night checks below can assert
                // that the colours changed.
                SKColor land = Themed(S52Brush.LANDA), shallow = Themed(S52Brush.DEPVS), buoy = Themed(S52Brush.CHYLW);
                using (var day = Draw(viewer, "drasavo029-day.png"))
                {
                    Assert.Single(manager.GetLoadedModels());
                    Assert.Equal(land, At(day, viewer, -1.40, 50.2));
                    Assert.Equal(shallow, At(day, viewer, -1.25, 50.2));
                    Assert.True(Near(day, viewer, Buoy, buoy));
                }

                // The same viewer is drawn again under the night theme without reloading the
                // chart.
                ENCTheme.ActiveTheme = "NightTheme";
                try
                {
                    using var night = Draw(viewer, "drasavo029-night.png");
                    Assert.Equal(Themed(S52Brush.LANDA), At(night, viewer, -1.40, 50.2));
                    Assert.NotEqual(land, At(night, viewer, -1.40, 50.2));
                    Assert.NotEqual(shallow, At(night, viewer, -1.25, 50.2));
                    Assert.True(Near(night, viewer, Buoy, Themed(S52Brush.CHYLW)));
                }
                finally
                {
                    // The day theme is restored even when an assert fails, because ENCTheme is
                    // shared by every test in the collection.
                    ENCTheme.ActiveTheme = "DayBrightTheme";
                }
            }
        }

        // With the SENC on, as GlobeViewer shows cells: the first view writes the cell's SENC and
        // summary (SENC/<cell>.jeix) and the compiler's UpdateJeix marks it compiled; after a restart a
        // new cache reads the feature bounds back from the summary.
        [Fact]
        public void CellShownAgainAfterARestartDrawsItsAreas()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                var (viewer, _, db) = LoadChart(useSenc: true);
                // The first draw with the SENC on produces the cell's SENC and summary; the bitmap
                // itself is not checked.
                Draw(viewer, "drasavo029-shown.png").Dispose();
                db.UpdateJeix(db.GetAVCSByName(Cell));

                // Zoomed into each area, so the area's bounds, not the whole cell, decide.
                var (again, _, _) = LoadChart(folders: (TestFolders)db.VolumeLoader, useSenc: true);
                foreach (var (lon, area) in new[] { (-1.40f, S52Brush.LANDA), (-1.25f, S52Brush.DEPVS) })
                {
                    // The window is 0.02° wide around each probe point, well inside one box, so
                    // only that area's own bounds can bring it into view.
                    again.GlobeController.SetView(new GlobeData.Bounds(lon - 0.01f, 50.21f, lon + 0.01f, 50.19f));
                    using var restarted = Draw(again, "drasavo029-restarted.png");
                    Assert.Equal(Themed(area), At(restarted, again, lon, 50.2));
                }
            }
        }

        // A cell of a higher band whose outline is not in the database clips nothing away.
        [Fact]
        public void ClipPassesOverAnOverlappingCellWithoutOutline()
        {
            var viewer = new TestGlobeViewer(400, 400);
            // Both cells are built with null arguments, so neither has an outline in a database.
            // The band-5 harbour cell lies inside the band-3 coastal cell.
            var coastal = new Drasavo.Data.ENC.SQLDB.ENC(null, null, null) { UsageBand = 3, NLat = 50.3f, SLat = 50.1f, WLong = -1.5f, ELong = -1.2f };
            var harbour = new Drasavo.Data.ENC.SQLDB.ENC(null, null, null) { UsageBand = 5, NLat = 50.25f, SLat = 50.15f, WLong = -1.4f, ELong = -1.3f };
            var cells = new List<IS57ENC> { coastal, harbour };
            var lines = new List<GlobeData.Line>();

            // Assert.Same requires the clipper to return the very list it was given rather than a
            // new one.
            Assert.Same(lines, new CellClipperNew(viewer.GlobeController.GlobePresenter, cells).Clip(cells, coastal, lines));
        }

        [Fact]
        public void RouteValidationHighlightsTheHazardNearTheRoute()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                var (viewer, manager, _) = LoadChart();
                // The highlight colour CHYLW is also the buoy's colour. The buoy is 0.1° of a
                // 0.3°-wide view away, about 133 px across 400 px, so it falls outside Near's 20
                // px radius around the rock.
                SKColor highlight = Themed(S52Brush.CHYLW);
                using (var before = Draw(viewer, "drasavo029-route0.png"))
                {
                    Assert.False(Near(before, viewer, Rock, highlight));
                }

                Feature rock = manager.GetLoadedModels().Single().Features.Single(f => f.GeoObjectLabel == GeoObjectLabel.UWTROC);
                manager.DisplayNavigationHazard = () => true;
                // The point given is slightly off the rock (50.279 against 50.28).
                manager.RouteValidationHighlight(rock, new GPoint(-1.226, 50.279));
                manager.UpdateRouteValidation();

                var mark = Assert.Single(manager.RouteValidationLayer.Points);
                // The mark's latitude matches the rock's to four decimals, which the given point
                // (50.279) would not, so the mark is placed on the feature.
                Assert.Equal(Rock.y, mark[0].Latitude, 4);
                using var after = Draw(viewer, "drasavo029-route1.png");
                Assert.True(Near(after, viewer, Rock, highlight));

                // Cleared, the highlight goes.
                manager.ClearRouteValidation();
                Assert.Empty(manager.RouteValidationLayer.Points);
            }
        }

        [Fact]
        public void ExpiredPermitRaisesTheSSE25CautionForItsCell()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                // The permit's expiry is already past, so the permit read back from the database
                // must report expiry.
                var (viewer, manager, db) = LoadChart(permitExpiry: "20200101");
                Assert.True(db.GetAVCSByName(Cell).Permit.IsExpired);
                var cautions = new List<(string cell, string msg)>();
                // Each caution is recorded with its cell's name, so the assert can tie the message
                // to this cell.
                manager.SetCaution = (cell, msg) => cautions.Add((cell.Name, msg));
                manager.DisplayWarnings = true;

                // Drawing is what raises the caution; the bitmap is disposed at once because only
                // the callback matters.
                using (Draw(viewer, "drasavo029-expired.png"))
                {
                }

                var caution = cautions.First();
                Assert.Equal(Cell, caution.cell);
                Assert.StartsWith("SSE25", caution.msg);
                // The same message must also be kept in the manager's live warnings.
                Assert.Contains(caution.msg, manager.LiveWarnings);
            }
        }

        [Fact]
        public void ValidPermitRaisesNoCaution()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                // An expiry far ahead means the cell is decrypted and drawn, which the land colour
                // confirms, and no caution is raised.
                var (viewer, manager, _) = LoadChart(permitExpiry: "20991231");
                var cautions = new List<string>();
                manager.SetCaution = (cell, msg) => cautions.Add(msg);
                using (var bitmap = Draw(viewer, "drasavo029-permitted.png"))
                {
                    Assert.Equal(Themed(S52Brush.LANDA), At(bitmap, viewer, -1.40, 50.2));
                }
                Assert.Empty(cautions);
            }
        }
    }
}
