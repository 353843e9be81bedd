/*
 * Draws hand-built layers into a 400×400 TestGlobeViewer and checks the resulting pixels. Chart
 * builds a layer holding a 4°-square island at 0,0, a red line along 6° S and a text label at 6°
 * N, optionally over the world map, in a view 20° across. Draw refreshes the layers, renders to a
 * Skia surface, saves a PNG to the temp folder and returns the decoded bitmap, and At looks up the
 * pixel nearest a geographic point through the presenter. The other tests cover zoom and pan,
 * adorner removal, the scaled vessel outline, starting with no charts, the threaded refresh,
 * relative arc path commands and the pixel-to-geographic round trip under rotation.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Drasavo.Data.S52;
using SkiaSharp;
using Xunit;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Drasavo.Data.Tests.Part026
{
    public class GlobeRenderTests
    {
        /// <summary>
        /// Pixels are compared with these colours exactly. Both are opaque, so premultiplied alpha
        /// leaves them unchanged.
        /// </summary>
        private static readonly SKColor Land = new SKColor(0, 160, 0);
        private static readonly SKColor Coast = new SKColor(200, 0, 0);

        /// <summary>
        /// Arguments are latitudes and longitudes, since AddPoint takes latitude first. Box(2, -2,
        /// -2, 2), for example, spans 2° S to 2° N and 2° W to 2° E.
        /// </summary>
        private static Polygon Box(float top, float left, float bottom, float right)
        {
            var builder = new LineBuilder();
            builder.AddPoint(top, left);
            builder.AddPoint(top, right);
            builder.AddPoint(bottom, right);
            builder.AddPoint(bottom, left);
            // ToClosedPolyline(true) turns the four corners into a closed ring for the polygon.
            return new Polygon(builder.ToClosedPolyline(true));
        }

        private static Line Segment(float lat1, float lon1, float lat2, float lon2)
        {
            var builder = new LineBuilder();
            builder.AddPoint(lat1, lon1);
            builder.AddPoint(lat2, lon2);
            return builder.ToPolyline();
        }

        /// <summary>
        /// A layer with an island, a coast line and a labelled point, shown 10° W to 10° E,
        /// optionally over the GSHHS world map.
        /// </summary>
        private static TestGlobeViewer Chart(bool worldMap = false)
        {
            // Theme files are looked up under a throwaway temporary folder.
            GlobeViewTheme.RootFolder = Path.Combine(Path.GetTempPath(), "drasavo026");
            var viewer = new TestGlobeViewer(400, 400);
            var controller = viewer.GlobeController;
            if (worldMap)
            {
                // The base map goes in first, under the chart, as the host does.
                controller.IsWorldMapVisible = true;
            }

            var layer = new Layer("test");
            var landPresenter = new SkiaGlobeObjectPresenter(new SKPaint { Color = Land, Style = SKPaintStyle.Fill });
            layer.AddPolygon(Box(2, -2, -2, 2), landPresenter);
            // The first paint is null and the second is a 5 px stroke, so the line gets only a
            // stroke.
            var coastPresenter = new SkiaGlobeObjectPresenter(null, new SKPaint { Color = Coast, Style = SKPaintStyle.Stroke, StrokeWidth = 5 });
            // The line runs along latitude 6° S from 8° W to 8° E.
            layer.AddLine(Segment(-6, -8, -6, 8), coastPresenter);
            // The label's point is latitude 6, longitude 0, which the label check reads back as
            // GPoint(0, 6).
            var label = new PointCollection("labels", 1) { [0] = new TextPoint(6.0f, 0.0f) { Text = "MMMMMM" } };
            layer.AddPoints(label, new SkiaGlobeTextPointPresenter(SKColors.Black, 24, 0, 0) { RenderTextSize = 24 });
            controller.TheGlobe.AddLayer(layer);

            // With 20° spread over 400 px, the view has about 20 px per degree, so the island is
            // about 80 px wide.
            controller.SetView(new Bounds(-10f, 10f, 10f, -10f));
            return viewer;
        }

        private static SKBitmap Draw(TestGlobeViewer viewer)
        {
            var presenter = viewer.GlobeController.GlobePresenter;
            // Layers are refreshed before every render, so a change to zoom or pan shows up in the
            // frame.
            presenter.RefreshLayers();
            var info = new SKImageInfo((int)presenter.ViewWidth, (int)presenter.ViewHeight, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            // Wait blocks until the asynchronous render completes, which keeps Draw synchronous.
            viewer.Canvas.Render(surface, info).Wait();
            using var image = surface.Snapshot();
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            // The same file is overwritten on every Draw. It is only for inspection.
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "drasavo026-globe.png"), png.ToArray());
            return SKBitmap.Decode(png.ToArray());
        }

        private static SKColor At(SKBitmap bitmap, GlobePresenter presenter, double lon, double lat)
        {
            Vector2 p = presenter.GetPixelPoint(new GPoint(lon, lat));
            // GetPixelPoint gives fractional coordinates, which are rounded to the nearest pixel.
            return bitmap.GetPixel((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }

        [Fact]
        public void LayerOfPolygonLineAndLabelIsDrawnToPng()
        {
            var viewer = Chart();
            var presenter = viewer.GlobeController.GlobePresenter;
            using var bitmap = Draw(viewer);

            Assert.Equal(Land, At(bitmap, presenter, 0, 0));
            Assert.Equal(Coast, At(bitmap, presenter, 0, -6));
            // At 5° E, 5° N nothing is drawn and there is no world map, so the pixel stays
            // transparent.
            Assert.Equal(0, At(bitmap, presenter, 5, 5).Alpha);

            // The label is drawn at its point: some dark pixels just above-right of it.
            Vector2 anchor = presenter.GetPixelPoint(new GPoint(0, 6));
            int dark = 0;
            // The window runs 60 px right of the anchor and 20 px above to 15 px below it. The
            // island lies about 80 px lower and the line much further down, so only the black
            // glyphs pass the dark test.
            for (int x = (int)anchor.X; x < anchor.X + 60; x++)
                for (int y = (int)anchor.Y - 20; y < anchor.Y + 15; y++)
                    if (bitmap.GetPixel(x, y).Alpha > 128 && bitmap.GetPixel(x, y).Red < 80)
                        dark++;
            Assert.True(dark > 20, "label pixels: " + dark);
        }

        [Fact]
        public void ZoomAndPanChangeWhatIsDrawn()
        {
            var viewer = Chart();
            var presenter = viewer.GlobeController.GlobePresenter;
            double scale = presenter.ViewScale;
            using (var before = Draw(viewer))
            {
                // At about 20 px per degree, 80 px west of the centre is 4° W, outside the
                // island's 2° half-width.
                Assert.Equal(0, before.GetPixel(120, 200).Alpha);
            }

            // Zoomed in, the island (4° wide) spreads over the pixel 80 px west of the centre.
            viewer.GlobeController.ZoomIn();
            // A smaller ViewScale means the view has zoomed in.
            Assert.True(presenter.ViewScale < scale);
            using (var zoomed = Draw(viewer))
            {
                Assert.Equal(Land, zoomed.GetPixel(120, 200));
            }

            // Pan the island off to the left: the centre of the view is empty again.
            presenter.StartPan();
            // Dragging 500 px to the left moves the view east, carrying the island off to the
            // left.
            presenter.Pan(new Vector2(200, 200), new Vector2(-300, 200));
            presenter.EndPan();
            // After the pan the centre lies east of the island's 2° E edge.
            Assert.True(presenter.GeographicCentrePoint.x > 2);
            using var panned = Draw(viewer);
            Assert.Equal(0, panned.GetPixel(200, 200).Alpha);
        }

        [Fact]
        public void ALayerOfOneItemIsDrawn()
        {
            GlobeViewTheme.RootFolder = Path.Combine(Path.GetTempPath(), "drasavo026");
            var viewer = new TestGlobeViewer(400, 400);
            var controller = viewer.GlobeController;
            var layer = new Layer("island");
            layer.AddPolygon(Box(2, -2, -2, 2), new SkiaGlobeObjectPresenter(new SKPaint { Color = Land, Style = SKPaintStyle.Fill }));
            controller.TheGlobe.AddLayer(layer);
            controller.SetView(new Bounds(-10f, 10f, 10f, -10f));
            var presenter = controller.GlobePresenter;
            using var bitmap = Draw(viewer);

            Assert.Equal(Land, At(bitmap, presenter, 0, 0));
        }

        [Fact]
        public void RemovingAnAdornerTakesThatOneAndKeepsTheOthersInTheirOrder()
        {
            // Adorners are made with null arguments. Only their identity and order matter here.
            var canvas = new GlobeCanvas();
            var red = new AdornerBase(null);
            var green = new AdornerBase(null);
            var blue = new AdornerBase(null);
            canvas.Add(red);
            canvas.Add(green);
            canvas.Add(blue);
            // The order is snapshotted before removal and should read red, green, blue.
            var before = canvas.Adorners.ToArray();

            canvas.Remove(green);

            // After removal the order should read red then blue.
            Assert.Equal(before.Where(a => a != green), canvas.Adorners.ToArray());
        }

        [Fact]
        public void ScaledVesselOutlineIsDrawnFromTheFixAlongTheHeading()
        {
            GlobeViewTheme.RootFolder = Path.Combine(Path.GetTempPath(), "drasavo026");
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            // The view is only 0.004° across, centred on the fix at 0,0, which maps the fix to the
            // middle pixel, (200, 200).
            viewer.GlobeController.SetView(new Bounds(-0.002f, 0.002f, 0.002f, -0.002f));
            var fix = new Drasavo.IO.NMEA.Instruments.Fix { GeogPosition = new Drasavo.Data.Navigation.GeogPosition(0, 0) };
            using var bitmap = new SKBitmap(400, 400);
            using var canvas = new SKCanvas(bitmap);
            using var pen = new SKPaint { Color = Coast, Style = SKPaintStyle.Stroke, StrokeWidth = 3 };

            Assert.True(AdornerHelper.PlotVesselScaledOutline(canvas, 0, 200, 30, fix, 90, presenter, pen));

            // Heading 090: the outline runs east from the fix's pixel point (200, 200).
            int ahead = 0, elsewhere = 0;
            for (int x = 0; x < 400; x++)
                for (int y = 0; y < 400; y++)
                    if (bitmap.GetPixel(x, y).Alpha > 0)
                    {
                        // The band covers rows 185 to 215 from x 195 eastward, just behind the fix
                        // to the right edge. Any pixel outside it counts as a failure.
                        if (x >= 195 && y >= 185 && y <= 215)
                            ahead++;
                        else
                            elsewhere++;
                    }
            Assert.True(ahead > 100, "pixels ahead of the fix: " + ahead);
            Assert.Equal(0, elsewhere);
        }

        [Fact]
        public void WorldMapDrawsTheSeaUnderTheChartLayers()
        {
            var viewer = Chart(worldMap: true);
            var presenter = viewer.GlobeController.GlobePresenter;
            using var bitmap = Draw(viewer);

            // The sea colour comes from default ThemeSettings and is converted to a Skia colour,
            // and the chart's island must still be drawn over it.
            Assert.Equal(MediaConverter.ColourFromRGB(new ThemeSettings().SeaColour), At(bitmap, presenter, 5, 5));
            Assert.Equal(Land, At(bitmap, presenter, 0, 0));
        }

        // MainControl starts the viewer with GlobeViewer.InitialiseBackGroundLayer: the no-data
        // cover (CreateNoDataLayer), then the base map (CreateBaseMap). With no charts loaded the
        // sea of the base map is drawn.
        [Fact]
        public void StartWithNoChartsDrawsTheSea()
        {
            GlobeViewTheme.RootFolder = Path.Combine(Path.GetTempPath(), "drasavo026");
            var viewer = new TestGlobeViewer(400, 400);
            var controller = viewer.GlobeController;
            // The cover is visible at every scale up to 1e9 and spans 85° S to 85° N across all
            // longitudes.
            var cover = new Layer("ENC no-data layer") { ViewScaleMin = 0, ViewScaleMax = 1000000000 };
            // The polygon is filled with the NODATA03 pattern in PILBL1, as CreateNoDataLayer
            // does.
            cover.AddPolygon(Box(85, -180, -85, 180), new SkiaGlobeObjectPresenter(ENCTheme.Pattern("NODATA03", S52Blue.PILBL1).Invoke()));
            controller.TheGlobe.AddLayer(cover);
            // The GSHHS base map gets its default set-up before the world map is turned on.
            controller.GSHHSLayerProvider.DefaultInitialisation();
            controller.IsWorldMapVisible = true;

            var presenter = controller.GlobePresenter;
            using var bitmap = Draw(viewer);

            // The view is centred on 0° 0°, in the Gulf of Guinea.
            Assert.Equal(MediaConverter.ColourFromRGB(new ThemeSettings().SeaColour), At(bitmap, presenter, 0, 0));
        }

        [Fact]
        public void ThreadedRefreshTellsLayerHostsTheViewThenAsksForARepaint()
        {
            var viewer = Chart();
            var presenter = viewer.GlobeController.GlobePresenter;
            // The ENC start index set here should come back as EncLayerIndex in PreRender.
            viewer.GlobeController.TheGlobe.StartIndexENC = 3;
            RenderingContext seen = null;
            int seenIndex = -1;
            // The handler only records the frame context and the ENC index for the assertions
            // below.
            presenter.PreRender += (s, e) => { seen = e.FrameContext; seenIndex = e.EncLayerIndex; };
            using var repainted = new System.Threading.ManualResetEventSlim();
            // OnUpdateUI sets the event, so the test can wait for the repaint request.
            presenter.OnUpdateUI += (s, e) => repainted.Set();

            presenter.UseThreadedRefresh = true;
            presenter.RefreshLayers();

            // The refresh is threaded, so the test waits up to 10 s for the repaint signal.
            Assert.True(repainted.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(3, seenIndex);
            // A point just inside the 20° view must be within the frame's bounds, and a point 12°
            // out must not.
            Assert.True(seen.viewBounds.Contains(9.5, -9.5) && !seen.viewBounds.Contains(12, 0));
            Assert.Equal(RenderingContext.Mode.Threaded, presenter.LastRender);
            // The canvas must report at least three renders by the time the repaint is requested.
            Assert.True(((GlobeCanvas)viewer.Canvas).ToRenderCount >= 3);
        }

        // A relative arc of radius 10 from (10,0) ends 20 along, at (30,0), and bulges 10 to one side.
        [Fact]
        public void RelativeArcCommandIsDrawnFromTheCurrentPoint()
        {
            // Lowercase commands are relative. The arc's end, 20,0, is measured from (10,0), where
            // the line finished.
            SKPath path = new DrawCommandParser("M0,0 l10,0 a10,10 0 0 1 20,0").GetGeometries();

            Assert.Equal(new SKPoint(30, 0), path.LastPoint);
            // A chord of 20 on a radius of 10 makes a half circle, so the tight height equals the
            // radius.
            Assert.Equal(10, path.TightBounds.Height, 2);
        }

        [Fact]
        public void PixelToGeographicRoundTripHoldsWithRotation()
        {
            var viewer = Chart();
            var presenter = viewer.GlobeController.GlobePresenter;
            // The view is rotated 30° before the round trip.
            presenter.SetRotation(30);
            var geo = new GPoint(3.5, -4.25);
            Vector2 pixel = presenter.GetPixelPoint(geo);
            GPoint back = presenter.GetGeographicPoint(pixel);
            // The geographic point must come back within four decimal places on both axes.
            Assert.Equal(geo.x, back.x, 4);
            Assert.Equal(geo.y, back.y, 4);

            // The view centre is the middle pixel whatever the rotation.
            Vector2 centre = presenter.GetPixelPoint(presenter.GeographicCentrePoint);
            // In a 400×400 view the middle pixel is (200, 200).
            Assert.Equal(200, centre.X, 2);
            Assert.Equal(200, centre.Y, 2);
        }
    }
}
