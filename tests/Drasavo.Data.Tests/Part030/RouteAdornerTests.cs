/*
 * Renders a RouteAdorner on a headless TestGlobeViewer and checks its pixels, then checks how
 * GlobePresenter.GetClippedLinesOutSideOperationalArea cuts a polyline at the polar limits. The
 * first test replaces the static AdornerHelper.PenProvider so every route pen is a 5-pixel red
 * stroke. It adds the adorner to the canvas, refreshes the layers, renders to a Skia surface and
 * samples one pixel on the leg and one off it. The second test uses a fresh presenter and draws
 * nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.Adorners;
using SkiaSharp;
using Xunit;
using Drasavo.Data.Tests.Part026;

namespace Drasavo.Data.Tests.Part030
{
    public class RouteAdornerTests
    {
        /// <summary>
        /// The rendered pixel is compared with this colour exactly; it is fully opaque, so
        /// premultiplied storage leaves it unchanged.
        /// </summary>
        private static readonly SKColor RouteColour = new SKColor(200, 0, 0);

        [Fact]
        public void RouteAdornerDrawsARoute()
        {
            // The host hands the adorners their S-52 pens; here every pen is a plain red line.
            AdornerHelper.PenProvider = (symbol, brush) => new SKPaint { Color = RouteColour, IsStroke = true, StrokeWidth = 5 };
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            // A view of 20 by 20 degrees centred on latitude and longitude 0.
            viewer.GlobeController.SetView(new GlobeData.Bounds(-10f, 10f, 10f, -10f));

            // Text and cross-track display are off, which keeps labels and cross-track marks out
            // of the sampled pixels.
            var adorner = new RouteAdorner(presenter) { IsTextEnabled = false, CrossTrackDisplayEnabled = false };
            var route = new Route();
            // AddRoutePoint takes latitude first, so the leg runs along the equator from 8° W to
            // 8° E. GPoint(4, 0) lies on it and GPoint(4, 5) lies five degrees north of it.
            route.AddRoutePoint(0, -8);
            route.AddRoutePoint(0, 8);
            adorner.AllRoutes.Add(route);
            ((GlobeCanvas)viewer.Canvas).Adorners.Add(adorner);

            presenter.RefreshLayers();
            var info = new SKImageInfo(400, 400, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            viewer.Canvas.Render(surface, info).Wait();
            using var image = surface.Snapshot();
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            // The PNG is left in the temp folder for inspection, and the assertions read the
            // decoded copy.
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "drasavo030-route.png"), png.ToArray());
            using var bitmap = SKBitmap.Decode(png.ToArray());

            Vector2 onLeg = presenter.GetPixelPoint(new GPoint(4, 0));
            Vector2 offLeg = presenter.GetPixelPoint(new GPoint(4, 5));
            // The projected point is rounded to the nearest pixel, and the 5-pixel stroke still
            // covers it after a pixel of rounding.
            Assert.Equal(RouteColour, bitmap.GetPixel((int)Math.Round(onLeg.X), (int)Math.Round(onLeg.Y)));
            Assert.Equal(0, bitmap.GetPixel((int)Math.Round(offLeg.X), (int)Math.Round(offLeg.Y)).Alpha);
        }

        [Fact]
        public void LegsPastTheOperationalAreaAreCutAtItsLimit()
        {
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            // These points are longitude, latitude: up the meridian from 80° to 88°, down to 80°
            // at 10° E, on to 70°, then a long leg to 89° S at 20° E.
            var points = new[] { new GPoint(0, 80), new GPoint(0, 88), new GPoint(10, 80), new GPoint(10, 70), new GPoint(20, -89) };

            // Returns the stretches beyond the ±85° limit, each cut where a leg crosses it.
            var lines = presenter.GetClippedLinesOutSideOperationalArea(points);

            // North: in at 85°, the 88° turn, out at 85°; south: from the -85° crossing to the end.
            Assert.Equal(2, lines.Count);
            var north = lines[0].GPoints.ToList();
            // The north piece enters on the meridian leg at longitude 0, keeps the 88° vertex, and
            // leaves partway along the leg back down to 80°.
            Assert.Equal(new[] { 85.0, 88.0, 85.0 }, north.Select(p => Math.Round(p.y, 4)));
            Assert.Equal(0.0, north[0].x, 4);
            Assert.InRange(north[2].x, 1.0, 9.0);
            var south = lines[1].GPoints.ToList();
            // The south piece starts where the last leg crosses -85° and ends at its final point
            // at -89°.
            Assert.Equal(new[] { -85.0, -89.0 }, south.Select(p => Math.Round(p.y, 4)));
        }
    }
}
