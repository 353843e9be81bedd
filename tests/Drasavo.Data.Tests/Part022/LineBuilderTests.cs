/*
 * Checks that LineBuilder collects latitude/longitude points and turns them into a Line, either
 * open or closed back to its start. The Line's Bounds take the shorter way round the globe, so a
 * line that spans the 180° meridian gets bounds that wrap across it.
 */
using Quamero.GlobeViewer.GlobeView;
using Xunit;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Drasavo.Data.Tests.Part022
{
    public class LineBuilderTests
    {
        [Fact]
        public void LineAcrossTheDatelineGetsSwappedBoundsThatCrossIt()
        {
            var builder = new LineBuilder();
            // The two points are 10° apart across the 180° meridian but 350° apart the other way.
            // The bounds therefore run from 175 eastward to -175, so 179.5 lies inside them and 0
            // does not.
            builder.AddPoint(10.0, 175.0);
            builder.AddPoint(12.0, -175.0);
            Line line = builder.ToPolyline();

            Assert.True(line.Bounds.CrossesDateLine);
            Assert.Equal(175f, line.Bounds.LeftLongitude);
            Assert.Equal(-175f, line.Bounds.RightLongitude);
            Assert.True(line.Bounds.Contains(11, 179.5));
            Assert.False(line.Bounds.Contains(11, 0));
        }

        [Fact]
        public void LineNotCrossingKeepsWestToEastBounds()
        {
            var builder = new LineBuilder();
            builder.AddPoint(10.0, -5.0);
            builder.AddPoint(12.0, 5.0);
            Line line = builder.ToPolyline();

            Assert.False(line.Bounds.CrossesDateLine);
            Assert.Equal(-5f, line.Bounds.LeftLongitude);
            Assert.True(line.Bounds.Contains(11, 0));
        }

        [Fact]
        public void ClosedPolylineEndsOnItsFirstPoint()
        {
            var builder = new LineBuilder();
            // Three points give four in the ring, because closing it appends a copy of the first
            // point.
            builder.AddPoint(1.0, 1.0);
            builder.AddPoint(1.0, 2.0);
            builder.AddPoint(2.0, 2.0);
            Line ring = builder.ToClosedPolyline();

            Assert.Equal(4, ring.PointCount);
            Assert.Equal(ring[0].Latitude, ring[3].Latitude);
            Assert.Equal(ring[0].Longitude, ring[3].Longitude);
        }
    }
}
