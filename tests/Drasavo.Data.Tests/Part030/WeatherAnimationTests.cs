/*
 * Checks the weather animations over a small regional grid. A wind grid and a swell grid are
 * interpolated onto a fixed 200 px canvas: pixels over areas the grid does not cover must come
 * back NaN, and those inside must get values. A second test puts one particle straight into the
 * wind animation's colour buckets and looks for its trail in the drawn image.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Weather.Animations.SwellAnimation;
using Quamero.SkiaUI.Weather.Animations.Wind;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part030
{
    public class WeatherAnimationTests
    {
        // A 200 px square canvas; the map spans the given longitudes and is centred on the equator.
        private static readonly CanvasBounds Canvas = new CanvasBounds { X = 0, Y = 0, XMax = 200, YMax = 200, Width = 200, Height = 200 };

        /// <summary>
        /// The map is square in degrees and centred on the equator, so Map(0, 10) spans 0° to 10° E
        /// and 5° N to 5° S. The top half of the canvas therefore lies north of the grid.
        /// </summary>
        private static MapBounds Map(double west, double east) => new MapBounds
        {
            Left = Helper.Deg2Rad(west),
            Right = Helper.Deg2Rad(east),
            Top = Helper.Deg2Rad((east - west) / 2),
            Bottom = Helper.Deg2Rad(-(east - west) / 2),
            Width = 200,
            Height = 200,
        };

        // A 1° regional grid from 0° to 10° S and 0° to 10° E, holding one value everywhere.
        private static AnimationData Data(int category, int number, float value) => new AnimationData
        {
            Header = new DataHeader { ParameterCategory = category, ParameterNumber = number, Lo1 = 0, La1 = 0, Dx = 1, Dy = 1, Nx = 11, Ny = 11 },
            Items = Enumerable.Repeat(value, 11 * 11).ToList(),
        };

        [Fact]
        public void FieldsOverARegionalGridKeepEachPixelInPlace()
        {
            // Wind: the northern half of the view lies outside the grid, the southern half inside.
            var windGrid = new WindAnimationGrid(WindAnimation.Parameters, new[] { Data(2, 2, 5f), Data(2, 3, 0f) });
            var wind = windGrid.InterpolateField(Canvas, Map(0, 10));

            // Pixel row 50 lies at about 2.5° N, outside the grid, and row 150 lies at about 2.5°
            // S, inside it.
            Assert.True(double.IsNaN(wind.GetVector(100, 50)[2]));
            Assert.False(double.IsNaN(wind.GetVector(100, 150)[2]));

            // Swell: the view also reaches 10° west of the grid.
            var swellGrid = new SwellAnimationGrid(SwellAnimation.Parameters, Data(0, 3, 2f), Data(0, 14, 90f));
            var swell = swellGrid.ProcessField(Canvas, Map(-10, 10));

            // With Map(-10, 10), pixel (50, 150) sits at 5° W, 5° S, west of the grid, and (150,
            // 50) sits at 5° E, 5° N, north of it. Only (150, 150), at 5° E, 5° S, falls on the
            // grid.
            Assert.True(double.IsNaN(swell.GetVector(50, 150)[0]));
            Assert.True(double.IsNaN(swell.GetVector(150, 50)[0]));
            Assert.False(double.IsNaN(swell.GetVector(150, 150)[0]));
        }

        [Fact]
        public void WindAnimationDrawsTheParticleTrails()
        {
            var animation = new WindAnimation(new[] { Data(2, 2, 5f), Data(2, 3, 0f) }) { CanvasBounds = Canvas };
            // There is one empty bag per default colour. The particle goes in the first bag,
            // running from (20, 100) to (180, 100), so its trail crosses the canvas centre.
            animation.Buckets = WindAnimation.coloursDefault.Select(c => new ConcurrentBag<Particle>()).ToList();
            animation.Buckets[0].Add(new Particle { X = 20, Y = 100, Xt = 180, Yt = 100 });

            using SKImage image = animation.Draw();
            using var bitmap = SKBitmap.FromImage(image);

            // The centre pixel lies on the trail, so it must be fully opaque.
            Assert.Equal(255, bitmap.GetPixel(100, 100).Alpha);
        }
    }
}
