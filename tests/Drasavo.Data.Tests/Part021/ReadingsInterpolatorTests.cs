/*
 * Checks ReadingsInterpolator on a 3 by 3 grid of values laid over a 20 by 20 pixel view.
 * OnGetLatLongList turns pixels into longitude and latitude at ten pixels a degree. GetImage must
 * colour samples through the GetColour function it is handed, with or without interpolation, and
 * fill the readings set it is passed. GetReadings must blend linearly between neighbouring grid
 * values, through zero as well. Pixel reads one pixel of an image back for comparison.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Drasavo.GFS;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part021
{
    public class ReadingsInterpolatorTests
    {
        /// <summary>
        /// A 20 x 20 pixel view over 50N-52N, 0E-2E: 10 pixels a degree, screen y downwards.
        /// </summary>
        private static ReadingsInterpolator Interpolator(float[] data) =>
            new ReadingsInterpolator(data, 3, 3, 1, 1)
            {
                BottomLeftLatitude = 50,
                BottomLeftLongitude = 0,
                OnGetLatLongList = points => points.Select(p => new Vector2(p.X / 10f, 50 + (20 - p.Y) / 10f)).ToList()
            };

        /// <summary>
        /// The image is copied out as unpremultiplied BGRA, so the result compares directly with
        /// the presenter's colour whatever the image's own format.
        /// </summary>
        private static SKColor Pixel(SKImage image, int x, int y)
        {
            var info = new SKImageInfo(image.Width, image.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
            var bytes = new byte[info.BytesSize];
            // The buffer is pinned so its address stays fixed while ReadPixels writes through the
            // raw pointer; the handle is freed in finally even if the read throws.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                image.ReadPixels(info, handle.AddrOfPinnedObject(), info.RowBytes, 0, 0);
            }
            finally
            {
                handle.Free();
            }
            int i = y * info.RowBytes + x * 4;
            // Bytes lie blue, green, red, alpha in memory, while SKColor takes red, green, blue,
            // alpha, hence the reordering.
            return new SKColor(bytes[i + 2], bytes[i + 1], bytes[i], bytes[i + 3]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GetImage_ColoursEachSampleWithThePresentersColour(bool interpolate)
        {
            var presenter = new ReadingsPresenter();
            var interpolator = Interpolator(Enumerable.Repeat(25f, 9).ToArray());
            interpolator.GetColour = presenter.GetWindColour;
            var readings = new HashSet<WeatherReading>();

            using var image = interpolator.GetImage(new SKRect(0, 0, 20, 20), readings, interpolate);

            // Pixel (4, 10) maps to 0.4E 51N; with every value 25, both modes must give exactly
            // the presenter's wind colour for 25.
            Assert.Equal(presenter.GetWindColour(25), Pixel(image, 4, 10));
            Assert.NotEmpty(readings);
            Assert.All(readings, r => Assert.Equal(25, r.Value, 3));
        }

        [Fact]
        public void GetReadings_InterpolatesBetweenGridPoints()
        {
            // values rise by 1 a degree eastwards and 10 a degree northwards
            var interpolator = Interpolator(new float[] { 1, 2, 3, 11, 12, 13, 21, 22, 23 });

            var readings = interpolator.GetReadings(new SKRect(0, 0, 20, 20));

            // A sample at 0.4E 50.9N comes from pixel (4, 11): 4/10 = 0.4 and 50 + (20 − 11)/10 =
            // 50.9. The first grid row is 50N, so the blend is 1 + 0.4 × 1 + 0.9 × 10 = 10.4.
            var sample = readings.First(r => System.Math.Abs(r.GeogPosition.Longitude - 0.4) < 1e-4 && System.Math.Abs(r.GeogPosition.Latitude - 50.9) < 1e-4);
            Assert.Equal(1 + 0.4 + 9, sample.Value, 3);
        }

        [Fact]
        public void GetReadings_InterpolatesAcrossASignChange()
        {
            // a wind component turning from -2 to 4 between 0E and 1E
            var interpolator = Interpolator(new float[] { -2, 4, 4, -2, 4, 4, -2, 4, 4 });

            var readings = interpolator.GetReadings(new SKRect(0, 0, 20, 20));

            var sample = readings.First(r => System.Math.Abs(r.GeogPosition.Longitude - 0.4) < 1e-4 && System.Math.Abs(r.GeogPosition.Latitude - 50.9) < 1e-4);
            // Each row is -2, 4, 4, so 0.4 of the way from 0E gives -2 + 0.4 × 6 = 0.4; the change
            // of sign must not bend or clamp the straight-line blend.
            Assert.Equal(-2 + 0.4 * 6, sample.Value, 3);
        }
    }
}
