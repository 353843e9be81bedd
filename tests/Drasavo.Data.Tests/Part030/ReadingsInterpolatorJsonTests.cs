/*
 * Tests the GRIB JSON readings interpolator and the wind adorner on a 400×400 test viewer. Grid
 * fills a 41×41 grid with a function of column and row and views 10° W to 10° E. It anchors the
 * interpolator so that column x is longitude x − 20 and row y is latitude y − 20, which lets each
 * expected value be written as a function of position. The tests cover wind speed from U and V
 * records, the overlay image, bilinear readings including across zero, and Query cutting sub-grids
 * whose corner snaps to a grid point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Tests.Part026;
using Drasavo.GFS;
using Quamero.GFS;
using SkiaSharp;
using Xunit;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Drasavo.Data.Tests.Part030
{
    public class ReadingsInterpolatorJsonTests
    {
        // A 1° grid from 20° S 20° W to 20° N 20° E, shown 10° W to 10° E on a 400 px view.
        private static ReadingsInterpolatorJson Grid(TestGlobeViewer viewer, Func<int, int, float> value)
        {
            // Row-major: row y starts at index y * 41, so the point at 0° N 5° E is at index 20 *
            // 41 + 25.
            var data = new float[41 * 41];
            for (int y = 0; y < 41; y++)
                for (int x = 0; x < 41; x++)
                    data[y * 41 + x] = value(x, y);
            // The bounds are given as west, north, east, south.
            viewer.GlobeController.SetView(new Bounds(-10f, 10f, 10f, -10f));
            // 41 points by 41 at 1° spacing; the anchor set here puts index (0, 0) at 20° S 20° W.
            return new ReadingsInterpolatorJson(viewer.GlobeController.GlobePresenter, data, 41, 41, 1f, 1f)
            {
                BottomLeftLatitude = -20,
                BottomLeftLongitude = -20,
            };
        }

        [Fact]
        public void WindRecordsMakeAnOverlayImageAndReadings()
        {
            var u = new GribJsonRecord { data = Enumerable.Repeat(3f, 41 * 41).ToArray() };
            var v = new GribJsonRecord { data = Enumerable.Repeat(4f, 41 * 41).ToArray() };
            // 3 and 4 m/s give 5 m/s, and 5 × 1.944 gives about 9.72 knots at every point.
            float[] speed = ReadingsInterpolatorJson.GetWindSpeedData(u, v);
            Assert.Equal(9.72, speed[0], 2);

            var viewer = new TestGlobeViewer(400, 400);
            var interpolator = Grid(viewer, (x, y) => speed[y * 41 + x]);
            // Every reading is above 9, so the whole overlay is opaque grey, and the centre pixel
            // must have alpha 255.
            interpolator.GetColour = reading => reading > 9 ? new SKColor(200, 200, 200, 255) : SKColors.Transparent;

            // GetImage also fills this set with the readings it sampled, each expected to carry
            // the same 9.72.
            var readings = new HashSet<WeatherReading>();
            using SKImage image = interpolator.GetImage(new SKRect(0, 0, 400, 400), readings);

            Assert.NotNull(image);
            Assert.NotEmpty(readings);
            Assert.All(readings, r => Assert.Equal(9.72, r.Value, 2));
            using var bitmap = SKBitmap.FromImage(image);
            Assert.Equal(255, bitmap.GetPixel(200, 200).Alpha);
        }

        [Fact]
        public void WindLayerOfTheAdornerDrawsItsColours()
        {
            // 3 m/s east and 4 m/s north everywhere on a 1° grid from 85° S 180° W to 85° N: 9.72 kn
            var header = new GribJsonRecordHeader { Nx = 360, Ny = 171, Dx = 1, Dy = 1 };
            // The records carry a header giving the grid size and spacing the adorner uses; the
            // speed is again 9.72 knots everywhere.
            var u = new GribJsonRecord { header = header, data = Enumerable.Repeat(3f, 360 * 171).ToArray() };
            var v = new GribJsonRecord { header = header, data = Enumerable.Repeat(4f, 360 * 171).ToArray() };
            var viewer = new TestGlobeViewer(400, 400);
            // A view 180° wide and 120° tall around 0, 0, inside the grid's coverage.
            viewer.GlobeController.SetView(new Bounds(-90f, 60f, 90f, -60f));
            var adorner = new global::Quamero.GFS.SkiaUI.WeatherGeneratorAdornerJson(viewer.GlobeController.GlobePresenter)
            {
                WindRecordU = u,
                WindRecordV = v,
                DisplayWindLayer = true,
            };

            using var bitmap = new SKBitmap(400, 400);
            // Renders onto a blank bitmap, so any non-zero alpha at the centre comes from the wind
            // layer.
            using (var canvas = new SKCanvas(bitmap))
                adorner.Render(canvas);

            Assert.NotEqual(0, bitmap.GetPixel(200, 200).Alpha);
        }

        [Fact]
        public void ReadingsAreInterpolatedBetweenGridPoints()
        {
            // The value rises by one per degree of longitude, so bilinear interpolation gives
            // longitude + 30 at every sampled point.
            var viewer = new TestGlobeViewer(400, 400);
            // Column x is longitude x − 20, so x + 10 is longitude + 30. For example, at 5.5° E
            // the neighbours at 5° and 6° hold 35 and 36, and the midpoint gives 35.5.
            var interpolator = Grid(viewer, (x, y) => x + 10);

            var readings = interpolator.GetReadings(new SKRect(0, 0, 400, 400));

            Assert.NotEmpty(readings);
            Assert.All(readings, r => Assert.Equal(r.GeogPosition.Longitude + 30, r.Value, 1));
        }

        [Fact]
        public void QueryCutsTheGridAtTheRequestedCorner()
        {
            var viewer = new TestGlobeViewer(400, 400);
            var interpolator = Grid(viewer, (x, y) => y * 100 + x);

            // As the asserts show, this asks for the part with its corner at 0° N 5° E, 10 points
            // each way.
            var part = interpolator.Query(0, 5, 10, 15);

            Assert.Equal(10, part.Nx);
            Assert.Equal(10, part.Ny);
            Assert.Equal(0f, part.BottomLeftLatitude);
            Assert.Equal(5f, part.BottomLeftLongitude);
            // The part's first value is grid row 20 (0° N) and column 25 (5° E): 20 * 100 + 25 =
            // 2025.
            Assert.Equal(20 * 100 + 25, part.GetReadingValue(0, 0));
            // Index 10 is one past the part's 10 points, so it reads as NaN rather than as the
            // neighbouring grid value.
            Assert.True(float.IsNaN(part.GetReadingValue(10, 0)));
        }

        [Fact]
        public void ReadingsAreInterpolatedAcrossZero()
        {
            // The value equals the longitude, so it runs from negative through zero to positive.
            var viewer = new TestGlobeViewer(400, 400);
            // x − 20 is exactly the longitude of column x, so negative, zero and positive values
            // all appear in view.
            var interpolator = Grid(viewer, (x, y) => x - 20);

            var readings = interpolator.GetReadings(new SKRect(0, 0, 400, 400));

            Assert.NotEmpty(readings);
            Assert.All(readings, r => Assert.Equal(r.GeogPosition.Longitude, r.Value, 1));

            // Twice the longitude plus one: the samples step from -1 straight to 1.
            interpolator = Grid(viewer, (x, y) => 2 * x - 39);

            readings = interpolator.GetReadings(new SKRect(0, 0, 400, 400));

            Assert.NotEmpty(readings);
            Assert.All(readings, r => Assert.Equal(2 * r.GeogPosition.Longitude + 1, r.Value, 1));
        }

        [Fact]
        public void QueryBetweenGridPointsStartsAtTheGridPoint()
        {
            var viewer = new TestGlobeViewer(400, 400);
            var interpolator = Grid(viewer, (x, y) => y * 100 + x);

            // The corner falls halfway between grid points and must snap back to the grid point at
            // 0° N 5° E.
            var part = interpolator.Query(0.5f, 5.5f, 10, 15);

            // The first sample is the one at 0° N 5° E, so the corner is that grid point.
            Assert.Equal(20 * 100 + 25, part.GetReadingValue(0, 0));
            Assert.Equal(0f, part.BottomLeftLatitude);
            Assert.Equal(5f, part.BottomLeftLongitude);
        }
    }
}
