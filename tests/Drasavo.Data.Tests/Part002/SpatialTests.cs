using System.Collections.Generic;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class SpatialTests
    {
        // --- Extent against polygon (SpatialExtensions): vertex inside, extent inside, edge crossing
        [Fact]
        public void ExtentMeetsPolygonByVertexByCornerOrByEdge()
        {
            var extent = new GBounds(0, 0, 10, 10);
            var around = new List<GPoint> { new GPoint(-5, -5), new GPoint(15, -5), new GPoint(15, 15), new GPoint(-5, 15) };
            var cross = new List<GPoint> { new GPoint(-5, 4), new GPoint(15, 4), new GPoint(15, 6), new GPoint(-5, 6) };
            var apart = new List<GPoint> { new GPoint(20, 20), new GPoint(30, 20), new GPoint(30, 30) };
            var corner = new List<GPoint> { new GPoint(8, 8), new GPoint(20, 8), new GPoint(20, 20) };

            Assert.True(extent.Intersects(around));
            Assert.True(extent.Intersects(cross));
            Assert.True(extent.Intersects(corner));
            Assert.False(extent.Intersects(apart));
        }

        // --- Date line: a cell written past 180 meets a view just east of -180 only across the line
        [Fact]
        public void BoundsMeetAcrossDateLineOnlyWhenShiftedAWholeTurn()
        {
            var cell = new GBounds(175, -10, 185, 10);
            var view = new GBounds(-178, -5, -170, 5);
            var far = new GBounds(-150, -5, -140, 5);

            Assert.False(cell.Intersects(view));
            Assert.True(cell.IntersectsAcrossDateLine(view));
            Assert.False(cell.IntersectsAcrossDateLine(far));
        }

        // --- A segment crossing the box meets it; one passing beside a corner does not
        [Fact]
        public void SegmentMeetsBoxOnlyWhenItCrossesIt()
        {
            var box = new GBounds(0, 0, 10, 10);

            Assert.True(box.Intersects(new GPoint(-5, 5), new GPoint(15, 5)));
            Assert.True(box.Intersects(new GPoint(-1, 9), new GPoint(9, -1)));
            Assert.False(box.Intersects(new GPoint(9, 13), new GPoint(13, 9)));
            Assert.False(box.Intersects(new GPoint(-5, 11), new GPoint(15, 11)));
        }

        // --- Two legs a hundredth of a degree long, in degrees, crossing each other are near
        [Fact]
        public void ShortLegsInDegreesThatCrossAreNear()
        {
            var tester = new Drasavo.Data.Query.LineTester(new[] { new GPoint(1.0, 50.0), new GPoint(1.01, 50.01) }, true, 10);

            Assert.True(tester.LineIsNearTo(1.0, 50.01, 1.01, 50.0));
        }

        // --- A line query built from a list still reads the line's points after a collection
        [Fact]
        public void LineQueryPointsOutliveACollection()
        {
            var line = new List<GPoint> { new GPoint(1.0, 50.0), new GPoint(1.01, 50.01) };
            var query = Drasavo.Data.API.InteropHelper.CreateLineTestQuery(line, GBounds.Empty, 0, 0, 0, 0);
            var filler = new List<double[]>();
            for (int i = 0; i < 1000; i++)
                filler.Add(new double[] { -1, -1, -1, -1 });
            System.GC.Collect(2, System.GCCollectionMode.Forced, true, true);

            Assert.Equal(new GPoint(1.01, 50.01), System.Runtime.InteropServices.Marshal.PtrToStructure<GPoint>(query.pts + 16));
        }

        // --- Empty bounds take the first extension as they are; latitudes given either way round
        [Fact]
        public void EmptyBoundsGrowFromFirstPoint()
        {
            GBounds b = GBounds.Empty;
            Assert.True(b.AreEmpty);
            b.Extend(new GPoint(3, -4));
            b.Extend(5, 2);

            Assert.Equal(new GBounds(3, 2, 5, -4), b);
            Assert.Equal(12, b.Area);
        }

        // --- Line strings are "lat long" unless the flag says otherwise (French cells)
        [Fact]
        public void LineStringOrderFollowsFlag()
        {
            Assert.Equal(new GPoint(113.1, 22.7), GPoint.CreatePointsFromLineString("22.7 113.1")[0]);
            try
            {
                GPoint.LinestringFormatLatLong = false;
                Assert.Equal(new GPoint(22.7, 113.1), GPoint.CreatePointsFromLineString("22.7 113.1")[0]);
            }
            finally
            {
                GPoint.LinestringFormatLatLong = true;
            }
        }

        // --- Catalogue rings: a flat point list is cut into closed rings, latitudes clamped to 85
        [Fact]
        public void CatalogueShapeSplitsIntoClosedRings()
        {
            GPoint[] a = { new GPoint(0, 0), new GPoint(1, 89), new GPoint(2, 0), new GPoint(0, 0) };
            GPoint[] b = { new GPoint(5, 5), new GPoint(6, 5), new GPoint(6, 6), new GPoint(5, 5) };
            var shape = new Shape(ShapeType.Polygon, new[] { a, b });

            BELRITIACatalogueShapeHelper.CalcParts(ref shape);

            Assert.Equal(2, shape.NumParts);
            Assert.Equal(b, shape.Part(1));
            Assert.Equal(85, shape.Part(0)[1].y);
        }
    }
}
