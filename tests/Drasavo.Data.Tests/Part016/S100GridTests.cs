/*
 * Tests the gridded S-100 decoders against HDF5 files that PureHDF writes from in-memory groups:
 * S-104 water level, S-111 surface currents and S-102 bathymetry. It also tests the contour
 * finders that run on grids. The Grid helper gives a two-row by three-column grid of 0.1-degree
 * cells with its origin at 50.0 N, -1.0 E. The tests then check which value a position reads and
 * which time a group index gives. Two contour tests trace a closed ring round a shoal and an open
 * line through a small raw grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using Quamero.Data.S100.S111;
using Drasavo.Data.Contours;
using PureHDF;
using Quamero.Data.S102;
using Quamero.Data.S104;
using Quamero.Data.S111;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// Gridded S-100 products from HDF5 files the tests write: S-104 water level, S-111 surface
    /// currents and an S-102 bathymetric surface with its contours.
    /// </summary>
    public class S100GridTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "s100grid-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each struct is written as the compound element type of a values dataset, with one member
        /// per field.
        /// </summary>
        struct Level { public float waterLevelHeight; public float waterLevelTrend; }
        struct Current { public float surfaceCurrentSpeed; public float surfaceCurrentDirection; }
        struct Depth { public float depth; public float uncertainty; }

        public S100GridTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // --- file writers
        static Dictionary<string, object> Grid(int groups)
        {
            return new Dictionary<string, object>
            {
                ["gridOriginLatitude"] = 50.0, ["gridOriginLongitude"] = -1.0,
                ["gridSpacingLatitudinal"] = 0.1, ["gridSpacingLongitudinal"] = 0.1,
                ["numPointsLatitudinal"] = 2, ["numPointsLongitudinal"] = 3,
                ["numGRP"] = groups, ["numberOfTimes"] = groups, ["startSequence"] = "0,0",
                ["dateTimeOfFirstRecord"] = "20260101T000000Z", ["dateTimeOfLastRecord"] = "20260101T010000Z",
                ["eastBoundLongitude"] = -0.7f, ["westBoundLongitude"] = -1.0f, ["northBoundLatitude"] = 50.2f, ["southBoundLatitude"] = 50.0f
            };
        }

        string Write(string name, H5File file)
        {
            string path = Path.Combine(folder, name);
            file.Write(path);
            return path;
        }

        [Fact]
        public void WaterLevelReadsEveryTimeGroupAndFindsTheReadingAtAPosition()
        {
            var attributes = Grid(2);
            // The interval is written as a 16-bit integer here and as an unsigned 32-bit one in
            // WriteSurfaceCurrents.
            attributes["timeRecordInterval"] = (short)3600;
            attributes["eastBoundLongitude"] = -0.7f;
            var first = new Level[2, 3];
            var second = new Level[2, 3];
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                {
                    // Each height records its cell as y * 10 + x, and the second group adds 100,
                    // so the value read back shows both the cell and the group.
                    first[y, x] = new Level { waterLevelHeight = y * 10 + x, waterLevelTrend = 2 };
                    second[y, x] = new Level { waterLevelHeight = 100 + y * 10 + x, waterLevelTrend = 1 };
                }
            // Groups sit under WaterLevel/WaterLevel.01, and the file lists its feature codes in
            // Group_F.
            string path = Write("104TEST.h5", new H5File
            {
                ["WaterLevel"] = new H5Group
                {
                    ["WaterLevel.01"] = new H5Group
                    {
                        Attributes = attributes,
                        ["Group_001"] = new H5Group { ["values"] = first },
                        ["Group_002"] = new H5Group { ["values"] = second }
                    },
                    ["axisNames"] = new[] { "longitude", "latitude" }
                },
                ["Group_F"] = new H5Group { ["featureCode"] = new[] { "WaterLevel" } }
            });

            WaterLevel level = new S104Decoder().LoadFromFile(path);

            // The cell name is the file name without its extension.
            Assert.Equal("104TEST", level.CellName);
            // Groups are numbered from 1: Group_001 and Group_002 become keys 1 and 2.
            Assert.Equal(new[] { 1, 2 }, level.Values.Keys.OrderBy(k => k));
            // (-0.85 + 1.0) / 0.1 = 1.5 and (50.15 - 50.0) / 0.1 = 1.5. The expected 11 = 1 * 10 +
            // 1 means both indices keep the whole part, 1.
            Assert.Equal(11f, level.GetReadingAt(-0.85, 50.15, 1).waterLevelHeight);
            Assert.Equal(111f, level.GetReadingAt(-0.85, 50.15, 2).waterLevelHeight);
            // Index 1 gives one hour after the first record, so this timestamp counts intervals
            // from index 0.
            Assert.Equal(new DateTime(2026, 1, 1, 1, 0, 0), level.GetTimestamp(1)?.ToUniversalTime());
            // A position outside the grid gives null rather than the nearest cell.
            Assert.Null(level.GetReadingAt(10, 10, 1));
        }

        // Whole hourly intervals since the first record: 90 minutes is interval 1, 24.5 hours is 24.
        [Fact]
        public void WaterLevelTimeIndexCountsWholeIntervalsFromTheFirstRecord()
        {
            var level = new WaterLevel("104TEST.h5") { DateTimeOfFirstRecord = "20260101T000000Z", DateTimeOfLastRecord = "20260102T010000Z", TimeRecordIntervalSeconds = 3600 };
            DateTime first = level.GetTimestamp(0).Value;

            // 90 minutes is 5400 s, and 5400 / 3600 = 1.5, whose whole part is 1. 24.5 hours gives
            // 88200 / 3600 = 24.5, whose whole part is 24.
            Assert.Equal(1, level.GetIndex(first.AddMinutes(90)));
            Assert.Equal(24, level.GetIndex(first.AddHours(24.5)));
        }

        [Fact]
        public void SurfaceCurrentsReadSpeedAndDirectionPerGroup()
        {
            string path = WriteSurfaceCurrents("111TEST.h5");

            SurfaceCurrentGrid grid = S111Decoder.LoadFromFile(path);

            // NX is the longitudinal point count, 3.
            Assert.Equal(3, grid.NX);
            Assert.Equal(1800, grid.TimeRecordIntervalSeconds);
            // (-0.75 + 1.0) / 0.1 = 2.5 and (50.15 - 50.0) / 0.1 = 1.5, so the indices 2 and 1
            // select values[1, 2], the only cell written.
            S111Reading reading = grid.GetReadingAt(-0.75, 50.15, 1);
            Assert.Equal(2.5f, reading.surfaceCurrentSpeed);
            Assert.Equal(270f, reading.surfaceCurrentDirection);
        }

        // Group 1, the first key of Values, is the first record: its time is the first record
        // time, and that time finds group 1 again.
        [Fact]
        public void SurfaceCurrentGroupOneIsTheFirstRecordTime()
        {
            var grid = new SurfaceCurrentGrid { DateTimeOfFirstRecord = "20260101T000000Z", DateTimeOfLastRecord = "20260101T010000Z", TimeRecordIntervalSeconds = 1800 };
            DateTime first = grid.GetTimestamp(1).Value;

            Assert.Equal(new DateTime(2026, 1, 1, 0, 0, 0), first.ToUniversalTime());
            // Unlike WaterLevel, where index 0 is the first record, the surface current grid maps
            // the first record time to 1 both ways.
            Assert.Equal(1, grid.GetIndex(first));
        }

        // The portrayal XML carries a point as the decimal separator whatever the culture.
        [Fact]
        public void SurfaceCurrentDataSetWritesInvariantNumbers()
        {
            string path = WriteSurfaceCurrents("111XML.h5");
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var dataSet = new S111DataSet(S111Decoder.LoadFromFile(path));

                // Exactly one surfaceCurrentSpeed node holds "2.5". Under de-DE a culture-bound
                // format would have written "2,5".
                Assert.Single(dataSet.CreateXMLDoc().SelectNodes("//surfaceCurrentSpeed[.='2.5']"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // One surface current of 2.5 at 270 degrees, in the second row and third column.
        string WriteSurfaceCurrents(string name)
        {
            var attributes = Grid(1);
            attributes["timeRecordInterval"] = (uint)1800;
            var values = new Current[2, 3];
            // Every other cell keeps the struct's zero default.
            values[1, 2] = new Current { surfaceCurrentSpeed = 2.5f, surfaceCurrentDirection = 270 };
            return Write(name, new H5File
            {
                ["SurfaceCurrent"] = new H5Group
                {
                    ["SurfaceCurrent.01"] = new H5Group { Attributes = attributes, ["Group_001"] = new H5Group { ["values"] = values } }
                },
                ["Group_F"] = new H5Group { ["featureCode"] = new[] { "SurfaceCurrent" } }
            });
        }

        string WriteBathymetry(Depth[,] depths)
        {
            // Only the grid's geometry is written: no times, bounds attributes or feature codes,
            // which S-102 does not need here.
            var attributes = new Dictionary<string, object>
            {
                ["gridOriginLatitude"] = 50.0, ["gridOriginLongitude"] = -1.0,
                ["gridSpacingLatitudinal"] = 0.01, ["gridSpacingLongitudinal"] = 0.01,
                ["numPointsLatitudinal"] = depths.GetLength(0), ["numPointsLongitudinal"] = depths.GetLength(1)
            };
            return Write("102TEST.h5", new H5File
            {
                ["BathymetryCoverage"] = new H5Group
                {
                    ["BathymetryCoverage.01"] = new H5Group { Attributes = attributes, ["Group_001"] = new H5Group { ["values"] = depths } }
                }
            });
        }

        [Fact]
        public void BathymetryDecodesPlacesReadingsAndContoursTheShoal()
        {
            // A 4 x 4 grid, 20 m deep round a 5 m shoal in the middle four cells.
            var depths = new Depth[4, 4];
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    depths[y, x] = new Depth { depth = (x == 1 || x == 2) && (y == 1 || y == 2) ? 5 : 20, uncertainty = 1 };
            string path = WriteBathymetry(depths);

            BathymetryCoverage metadata = new S102Decoder().GetBathymetryMetadata(path);
            Assert.Null(metadata.Values);
            // The top is 50.0 + 4 * 0.01 = 50.04, from the origin plus point count times spacing.
            // GetBathymetryMetadata reads this without loading Values.
            Assert.Equal(50.04, metadata.GBounds.top, 6);

            BathymetryCoverage coverage = new S102Decoder().LoadFile(path).BathymetryCoverage;
            // (-0.985 + 1.0) / 0.01 = 1.5 and (50.015 - 50.0) / 0.01 = 1.5 give cell [1, 1],
            // inside the shoal. The next position gives 0.5 and 0.5, cell [0, 0], at 20 m.
            Assert.Equal(5f, coverage.GetReadingAt(-0.985, 50.015).depth);
            Assert.Equal(20f, coverage.GetReadingAt(-0.995, 50.005).depth);

            // The contour level is 10 m. AnalyseGrid must run before CompleteGeneration joins the
            // crossings it found into contours.
            var finder = new S102ContourFinder(coverage.Values, 10);
            finder.AnalyseGrid();
            Contour ring = Assert.Single(finder.CompleteGeneration());
            // Eight edge crossings round the shoal, closed on the first one.
            Assert.Equal(9, ring.Crossings.Count);
            Assert.Same(ring.Crossings[0], ring.Crossings[8]);
            // 10 m lies a third of the way from the 20 m corner to the 5 m corner of each edge.
            Assert.All(ring.Crossings, c => Assert.Contains(Math.Round(c.crossesAt, 4), new[] { 0.3333, 0.6667 }));
        }

        [Fact]
        public void ContoursStopAtFillValuesAndOpenLinesEndOnTheGridEdge()
        {
            // Depth rises west to east across 10 m; the last column holds no data.
            float[,] grid = new float[4, 3];
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 3; y++)
                    grid[x, y] = x == 3 ? 1000000 : x * 8;
            var segments = new List<Cell>();
            // SegmentFound is called for each cell where a contour segment is found, and here it
            // records that cell.
            var finder = new ContourFinder(grid, 10) { SegmentFound = (cell, edges) => segments.Add(cell) };
            finder.AnalyseGrid();

            Contour line = Assert.Single(finder.CompleteGeneration());
            // The line crosses once for each of the three values of the second index. It is open
            // and has no repeated closing crossing.
            Assert.Equal(3, line.Crossings.Count);
            // Top is mapped to Bottom so that one Equal passes for a crossing on either edge,
            // which means every crossing lies on a top or bottom edge.
            Assert.All(line.Crossings, c => Assert.Equal(Edge.Bottom, c.edge == Edge.Top ? Edge.Bottom : c.edge));
            // Every segment lies in cell column 1, between x = 1 and x = 2, and none lies next to
            // the fill column.
            Assert.All(segments, c => Assert.Equal(1, c.x));
        }
    }
}
