/*
 * Draws an OptimisedRouteAdoner with one suggested route on a 400 by 400 off-screen globe of 10W
 * to 10E and 10S to 10N. The test then checks that the route's line is painted and a point beside
 * it is not. The pen provider is replaced with an opaque five-pixel blue stroke, so painted pixels
 * show as non-zero alpha.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Drasavo.Data.Tests.Part026;
using Drasavo.IO.Spatial;
using Quamero.GFS.UI.SkiaUI;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part021
{
    public class OptimisedRouteAdonerTests
    {
        [Fact]
        public void TheSuggestedRouteIsDrawn()
        {
            AdornerHelper.PenProvider = (symbol, brush) => new SKPaint { Color = SKColors.Blue, IsStroke = true, StrokeWidth = 5 };
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            viewer.GlobeController.SetView(new GlobeData.Bounds(-10f, 10f, 10f, -10f));
            var adorner = new OptimisedRouteAdoner(presenter);
            ((GlobeCanvas)viewer.Canvas).Adorners.Add(adorner);

            // The suggested leg joins the two positions at 8W and 8E, passing through the point at
            // 4E that is checked below.
            adorner.AddSuggested(new RoutePoint(0, -8), new List<GeogPosition> { new GeogPosition(0, -8), new GeogPosition(0, 8) });

            presenter.RefreshLayers();
            var info = new SKImageInfo(400, 400, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            viewer.Canvas.Render(surface, info).Wait();
            using var bitmap = SKBitmap.FromImage(surface.Snapshot());
            var onPath = presenter.GetPixelPoint(new GPoint(4, 0));
            var offPath = presenter.GetPixelPoint(new GPoint(4, 5));
            // GetPixelPoint maps the same degrees the route uses into bitmap pixels; 4E on the leg
            // must be painted, and five degrees off it must stay transparent.
            Assert.NotEqual(0, bitmap.GetPixel((int)Math.Round(onPath.X), (int)Math.Round(onPath.Y)).Alpha);
            Assert.Equal(0, bitmap.GetPixel((int)Math.Round(offPath.X), (int)Math.Round(offPath.Y)).Alpha);
        }
    }
}
