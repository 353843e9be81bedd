/*
 * Draws a conning instrument block in the top-right corner of the globe view whenever the
 * instrument panel has a last fix. Each call to Render has the rolling-road, anemometer and depth
 * widgets paint into their own off-screen SkiaSharp surfaces. The snapshots of those surfaces are
 * then blitted onto the main canvas: the rolling road as a wide strip, and the anemometer and
 * depth dials side by side beneath it. Private layout routines draw GPS text, a cross-track
 * slider, a compass with a wind line and a depth bar chart, and each returns the height it
 * reserves. Most readings come from the static InstrumentPanel singleton, and the only state kept
 * between calls is the depth scale maximum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.GFS;
using Drasavo.IO.NMEA.Instruments;
using Quamero.GlobeViewer;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Widgets.Collection;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
    /// <summary>
    /// Derives from AdornerBase and is constructed with a GlobePresenter that is kept both locally
    /// and in the base; all drawing happens on the canvas handed to Render.
    /// </summary>
    public class ConningPanel : AdornerBase
    {
        /// <summary>
        /// The three widgets are created once in the constructor and then drawn again on every
        /// Render call.
        /// </summary>
        private RollingRoad rollingRoadWidget { get; set; }
        private Anemometer anemometerWidget { get; set; }
        private Depth depthWidget { get; set; }

        /// <summary>
        /// Holds the depth scale top in metres; LayoutDepthPanel sets it from the largest reading,
        /// and it persists between calls.
        /// </summary>
        private double depthScaleMaxValue;
        /// <summary>
        /// Headroom multiplier so the deepest reading reaches two thirds of the scale height, for
        /// example a 4 m maximum gives a 6 m scale.
        /// </summary>
        private double depthScaleFactor = 1.5;

        private float availableHeight;

        private GlobePresenter presenter;

        /// <summary>
        /// Five wind-speed bands in m/s; the km/h and knot lists hold the same bands converted,
        /// e.g. 3.0 m/s × 3.6 = 10.8 km/h and 32 m/s × 3.6 = 115.2 km/h.
        /// </summary>
        public List<string> mpsRanges = new List<string>()
        {
            "0.5-3.0",
            "3.5-14.0",
            "14.5-20.0",
            "20.5-25.0",
            "25.5-32.0"
        };

        public List<string> kmhRanges = new List<string>()
        {
            "1.8-10.8",
            "12.6-50.4",
            "52.2-72",
            "73.8-90",
            "91.8-115.2"
        };

        public List<string> knotsRanges = new List<string>()
        {
            "0.97-5.8",
            "6.8-27.2",
            "28.1-38.8",
            "39.8-48.5",
            "49.5-62.2"
        };

        /// <summary>
        /// Five hex colours, one per entry of each five-band range list.
        /// </summary>
        public List<string> GradientColours = new List<string>()
        {
            "#0aefff",
            "#a1ff0a",
            "#deff0a",
            "#ffd300",
            "#9b5de5",
        };

        /// <summary>
        /// Panel width in pixels, shared by the XTE, compass and depth layouts for their background
        /// rectangles and centring.
        /// </summary>
        float width = 500;
        float strokeWidth = 6;

        /// <summary>
        /// Left indent in pixels for text rows inside the layout panels.
        /// </summary>
        float rowX = 50;

        /// <summary>
        /// Subscribes ThemeChanged to the static AdornerHelper.OnThemeChange event, and starts the
        /// rolling road widget with 0. The SVG flag and asset path are passed to the anemometer and
        /// depth widgets.
        /// </summary>
        public ConningPanel(GlobePresenter presenter, bool useSVG = true, string assetsPath = null) : base(presenter)
        {
            this.presenter = presenter;
            AdornerHelper.OnThemeChange += ThemeChanged;
            rollingRoadWidget = new RollingRoad(0);
            anemometerWidget = new Anemometer(useSVG, assetsPath);
            depthWidget = new Depth(useSVG, assetsPath);
        }

        public void ThemeChanged(string theme)
        {
        }

        public InstrumentPanel InstrumentPanel
        {
            // Always returns the shared static InstrumentPanel.TheInstrumentPanel, so every
            // reading in this class comes from that one instance.
            get { return InstrumentPanel.TheInstrumentPanel; }
        }

        /// <summary>
        /// Takes the brush that SkiaInstrumentationUIHelper maps to the traffic-light state and
        /// turns on anti-aliasing; the caller owns the paint and must dispose it.
        /// </summary>
        public SKPaint CreateTextPaint(TrafficLight light)
        {
            var textBrush = SkiaInstrumentationUIHelper.GetBrush(light);
            textBrush.IsAntialias = true;
            return textBrush;
        }

        /// <summary>
        /// Calls SKTypeface.FromFamilyName on every access to get bold italic Arial, so each font
        /// built from it gets a fresh typeface lookup.
        /// </summary>
        SKTypeface TypeFace
        {
            get
            {
                return SKTypeface.FromFamilyName("Arial", SKFontStyleWeight.Bold, SKFontStyleWidth.Normal, SKFontStyleSlant.Italic);
            }
        }

        /// <summary>
        /// Returns a black fill whose alpha comes from passing the transparency value through
        /// GetAlpha; callers pass 20, 50, 80 (the default) or 100 to layer panels.
        /// </summary>
        public SKPaint CreatePanelBackgroundPaint(int tranparancy = 80)
        {
            SKPaint SKPaintPanelStyle = new SKPaint()
            {
                Color = SKColors.Black.WithAlpha(tranparancy.GetAlpha())
            };

            return (SKPaintPanelStyle);
        }

        /// <summary>
        /// Black stroke used for the vertical depth-scale axis; the width comes from the
        /// strokeWidth field (6) with butt caps.
        /// </summary>
        public SKPaint CreateDepthScalePen()
        {
            SKPaint pen = new SKPaint()
            {
                Color = SKColors.Black,
                IsStroke = true,
                StrokeWidth = strokeWidth,
                StrokeCap = SKStrokeCap.Butt,
            };
            return pen;
        }

        /// <summary>
        /// Blue stroke with the same width and caps as the scale pen, used for the per-reading
        /// depth bars.
        /// </summary>
        public SKPaint CreateDepthLinePen()
        {
            SKPaint pen = new SKPaint()
            {
                Color = SKColors.Blue,
                IsStroke = true,
                StrokeWidth = strokeWidth,
                StrokeCap = SKStrokeCap.Butt,
            };
            return pen;
        }

        /// <summary>
        /// Builds a 15 px stroke whose colour a new ReadingsPresenter picks for the given wind
        /// speed; the compass layout uses it for the wind-direction line.
        /// </summary>
        public SKPaint CreateWindinePaint(double speed)
        {
            SKPaint pen = new SKPaint()
            {
                Color = new ReadingsPresenter().GetWindColour(speed),
                IsStroke = true,
                StrokeWidth = 15,
            };
            return pen;
        }

        /// <summary>
        /// Draws nothing until a fix exists. Sizes derive from the view width, for example a width
        /// of 1600 gives diameter 200, a block left edge of 1600 − 400 = 1200, and a 400×400
        /// background at (1200, 0).
        /// </summary>
        public override void Render(SKCanvas sKCanvas)
        {
            if (InstrumentPanel.LastFix != null)
            {
                // Integer division: the diameter is one eighth of the view width, and the block is
                // two diameters wide, flush against the right edge.
                int diameter = (int)Presenter.ViewWidth / 8;
                int viewWidth = (int)Presenter.ViewWidth - diameter * 2;

                int viewTop = 0;

                float top = 0;
                availableHeight = (float)(MediaConverter.ViewFactorWidth * Presenter.GlobeViewer.Height) - 100;

                viewTop = (int)top;

                // The background square is 2×diameter on each side and covers the rolling road
                // strip plus the dial row below it.
                SKRect sKRect = SKRect.Create(viewWidth, viewTop, diameter * 2, diameter * 2);

                // The paint is disposed right after the rectangle is drawn; a value of 20 gives a
                // faint backdrop behind the widgets.
                using (SKPaint sKPaintFill = CreatePanelBackgroundPaint(20))
                {
                    sKCanvas.DrawRect(sKRect, sKPaintFill);
                }

                // The rolling road surface is twice as wide as it is tall (400×200 in the example)
                // and fills the top half of the block.
                var rrImageInfo = new SKImageInfo(diameter * 2, diameter);
                using (var RRsurface = SKSurface.Create(rrImageInfo))
                {
                    var RRcanvas = RRsurface.Canvas;
                    //paint everything on canvas
                    rollingRoadWidget.Draw(RRcanvas, rrImageInfo);

                    // after painting contents onto canvas
                    viewWidth = (int)Presenter.ViewWidth - diameter * 2;
                    using (var rrSnapshot = RRsurface.Snapshot())
                    {
                        // The snapshot is an immutable image of the surface, so it can be drawn
                        // after the widget finishes and is disposed before the surface is.
                        sKCanvas.DrawImage(rrSnapshot, new SKPoint(viewWidth, viewTop));
                    }
                }

                var anemometerImageInfo = new SKImageInfo(diameter, diameter);
                using (var anemometerSurface = SKSurface.Create(anemometerImageInfo))
                {
                    var anemometerCanvas = anemometerSurface.Canvas;
                    //paint everything on canvas
                    anemometerWidget.Draw(anemometerCanvas, anemometerImageInfo);

                    // Moves the dial row down by the rolling road height, placing the anemometer
                    // at (1200, 200) in the example.
                    viewTop = viewTop + rrImageInfo.Height;
                    // after painting contents onto canvas
                    using (var anemometerSnapshot = anemometerSurface.Snapshot())
                    {
                        sKCanvas.DrawImage(anemometerSnapshot, new SKPoint(viewWidth, viewTop));
                    }
                }

                var depthImageInfo = new SKImageInfo(diameter, diameter);
                using (var depthSurface = SKSurface.Create(depthImageInfo))
                {
                    var depthCanvas = depthSurface.Canvas;
                    //paint everything on canvas
                    depthWidget.Draw(depthCanvas, depthImageInfo);

                    // Shifts right by one dial width so the depth dial sits beside the anemometer,
                    // at (1400, 200) in the example.
                    viewWidth = viewWidth + anemometerImageInfo.Width;
                    // after painting contents onto canvas
                    using (var depthSnapshot = depthSurface.Snapshot())
                    {
                        sKCanvas.DrawImage(depthSnapshot, new SKPoint(viewWidth, viewTop));
                    }
                }
            }
        }

        /// <summary>
        /// Draws a 300 px tall panel with text rows 50 px apart: UTC time, then fix source with
        /// latitude and longitude, then COG/SOG if a vessel vector exists, then XTD if a route leg
        /// is selected. It returns 300 whether it draws text, skips it or hits an exception.
        /// </summary>
        private float LayoutGPSPanel(SKCanvas sKCanvas, float top, float left, float width)
        {
            float gpsPanelHeight = 300;
            float gpsTop = 50;

            SKRect sKRect = default(SKRect);
            sKRect.Top = top;
            sKRect.Left = left;
            sKRect.Size = new SKSize(width, gpsPanelHeight);

            try
            {
                using (SKPaint sKPaintFill = CreatePanelBackgroundPaint(20))
                {
                    sKCanvas.DrawRect(sKRect, sKPaintFill);

                    if (InstrumentPanel.LastFix != null)
                    {
                        using (SKPaint instrumentPaint = CreateTextPaint(InstrumentPanel.LastFix.TrafficLight))
                        {
                            using (SKFont font = new SKFont(TypeFace, 50, 1, 0))
                            {
                                // Uses the current system UTC clock rather than the fix time,
                                // formatted with the invariant culture to millisecond precision.
                                string current = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                                float topPos = sKRect.Top + gpsTop;

                                string msg = "UTC  " + current;

                                sKCanvas.DrawText(msg, sKRect.Left + rowX, topPos, font, instrumentPaint);
                                // Each row advances by gptTop's 50 px, which matches the 50 pt
                                // font size so the rows do not overlap.
                                topPos = topPos + gpsTop;

                                string sNavSatsUsed = InstrumentPanel.LastFix.FixSource + "  " + InstrumentPanel.LastFix.GeogPosition.LatitudeAsString + "  " + InstrumentPanel.LastFix.GeogPosition.LongitudeAsString + "   ";
                                sKCanvas.DrawText(sNavSatsUsed, sKRect.Left + rowX, topPos, font, instrumentPaint);

                                IVesselVector vessel = InstrumentPanel.TheInstrumentPanel.VesselVector;

                                if (vessel != null)
                                {
                                    string cog = string.Format("COG {0:0.0} {1}", vessel.Course, vessel.CourseType);
                                    string sog = string.Format("SOG {0:0.0} {1}", vessel.Speed, vessel.SpeedType);

                                    topPos = topPos + gpsTop;
                                    string f = cog + "  " + sog;
                                    sKCanvas.DrawText(f, sKRect.Left + rowX, topPos, font, instrumentPaint);
                                }

                                // XTD is shown only when both the selected route point and its
                                // next point differ from the default position; its row goes under
                                // COG/SOG if that row was drawn, otherwise straight under the
                                // position row.
                                if (InstrumentPanel.CrossTrack.SelectedRoutePoint != default(GeogPosition) && InstrumentPanel.CrossTrack.SelectedRoutePoint.NextRoutePoint != default(GeogPosition))
                                {
                                    topPos = topPos + gpsTop;
                                    string f = string.Format("XTD {0:0.0} {1}         {2}", InstrumentPanel.CrossTrack.CrossTrackDeviation, "m", InstrumentPanel.CrossTrack.SelectedRoutePoint.NextRoutePoint);
                                    sKCanvas.DrawText(f, sKRect.Left + rowX, topPos, font, instrumentPaint);
                                }
                            }
                        }
                        return gpsPanelHeight;
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return gpsPanelHeight;
        }

        /// <summary>
        /// Loads the slider arc and thumb images from the images folder under the current directory
        /// and skips any image whose file is missing. Any exception is swallowed without being
        /// reported.
        /// </summary>
        private float LayoutXTEPanel(SKCanvas sKCanvas, float top, float left)
        {
            float contentHeight = 0;
            try
            {
                if (InstrumentPanel.CrossTrack != null)
                {
                    contentHeight = 0;
                    SKRect sKRect = default(SKRect);
                    sKRect.Top = top;
                    sKRect.Left = left;
                    sKRect.Size = new SKSize(width, contentHeight);

                    string crossTrackArcPath = Path.Combine(Environment.CurrentDirectory, "images", "XTESlider.png");
                    string crossTrackArcThumbPath = Path.Combine(Environment.CurrentDirectory, "images", "XTESliderThumb.png");
                    using (SKPaint sKPaintFill = CreatePanelBackgroundPaint())
                    {
                        sKCanvas.DrawRect(sKRect, sKPaintFill);

                        if (File.Exists(crossTrackArcPath))
                        {
                            // The arc image is squeezed to half its width before drawing, and it
                            // is placed 60 px in from the left and 150 px above top.
                            using (var imageArc = SKImage.FromEncodedData(crossTrackArcPath))
                            using (var resizedArc = SkiaInstrumentationUIHelper.ResizeImage(imageArc, imageArc.Width / 2, imageArc.Height))
                            using (var cardinalsBitMap = SKBitmap.FromImage(resizedArc))
                            {
                                sKCanvas.DrawBitmap(cardinalsBitMap, new SKPoint(left + 60, top - 150));
                            }
                        }

                        // Converts the deviation into nautical miles, then maps one mile to half
                        // the panel width: with width 500, half a mile moves the thumb 125 px from
                        // centre, and a negative deviation moves it left.
                        double xteMiles = InstrumentPanel.CrossTrack.CrossTrackDeviation / GeogPosition.METERSinNAUTICALMILE;
                        float centrePosition = width / 2;
                        float actualXTEPosition = (float)(xteMiles * width / 2);

                        if (File.Exists(crossTrackArcThumbPath))
                        {
                            using (var imageThumb = SKImage.FromEncodedData(crossTrackArcThumbPath))
                            using (var thumbBitMap = SkiaInstrumentationUIHelper.ResizeImage(imageThumb, imageThumb.Height, imageThumb.Width))
                            using (SKBitmap thumbArcBitMap = SKBitmap.FromImage(thumbBitMap))
                            {
                                // The thumb's left edge is the panel centre minus half the thumb
                                // width plus the deviation offset, so zero deviation centres the
                                // thumb.
                                sKCanvas.DrawBitmap(thumbArcBitMap, new SKPoint(left + (centrePosition - thumbBitMap.Width / 2) + actualXTEPosition, top - 100));
                            }
                        }
                    }
                }
            }
            catch { }
            return contentHeight;
        }

        /// <summary>
        /// Draws only when a heading receiver exists and returns 400 in that case, otherwise 0. It
        /// renders a north-up compass rose, a ship image rotated by heading, a wind line, and
        /// HDG/STW text; exceptions go to ExceptionHandler.
        /// </summary>
        private float LayoutCompassPanel(SKCanvas sKCanvas, float top, float left)
        {
            float xteHeight = 0;
            if (InstrumentPanel.HeadingReceiver != null)
            {
                try
                {
                    // Sets the compass panel height and the returned value; the wind line is
                    // centred vertically at half of this, 200 px below top.
                    xteHeight = 400;
                    float semiArcRadius = 300;
                    SKRect sKRect = default(SKRect);
                    sKRect.Top = top;
                    sKRect.Left = left;
                    sKRect.Size = new SKSize(width, xteHeight);

                    string compassPath = Path.Combine(Environment.CurrentDirectory, "images", "compass-night-mode.png");
                    string shipPath = Path.Combine(Environment.CurrentDirectory, "images", "ship-shape.png");

                    using (SKPaint sKPaintFill = CreatePanelBackgroundPaint())
                    {
                        sKCanvas.DrawRect(sKRect, sKPaintFill);

                        float headingAngleOfCompassRose = 0;
                        float headingText = 0;

                        if (InstrumentPanel.HeadingReceiver.Heading != null)
                        {
                            headingText = (float)InstrumentPanel.HeadingReceiver.Heading.Reading;
                        }

                        IWnd wind = null;
                        float windAngle = 0;

                        if (InstrumentPanel.IsAnemometerRecieverAvailable)
                        {
                            if (InstrumentPanel.TheInstrumentPanel.AnemometerReciever.IsReceiving)
                            {
                                wind = InstrumentPanel.TheInstrumentPanel.AnemometerReciever.Wnd;
                                if (wind != null)
                                {
                                    // True wind is drawn at its own angle; relative wind is added
                                    // to the heading, so a heading of 90 with a 30° relative wind
                                    // gives a line at 120.
                                    if (wind.Reference == DirectionReference.True)
                                        windAngle = (float)wind.Angle;
                                    else
                                        windAngle = (float)(headingText + wind.Angle);
                                }
                            }
                        }

                        if (File.Exists(compassPath))
                        {
                            // The rose rotation stays at 0, so the rose image is always north-up
                            // and only the ship image turns with the heading.
                            using (var compassImage = SKImage.FromEncodedData(compassPath))
                            using (var compassBitmap = SKBitmap.FromImage(compassImage))
                            using (var bitmap = SkiaInstrumentationUIHelper.RotateImage(compassBitmap, headingAngleOfCompassRose))
                            {
                                sKCanvas.DrawBitmap(bitmap, new SKPoint(left + 50, top));
                            }
                        }

                        if (File.Exists(shipPath))
                        {
                            // Drawn at the same origin as the rose so that the rotated ship
                            // overlays it.
                            using (var shipImage = SKImage.FromEncodedData(shipPath))
                            using (var shipBitmap = SKBitmap.FromImage(shipImage))
                            using (var bitmap = SkiaInstrumentationUIHelper.RotateImage(shipBitmap, headingText))
                            {
                                sKCanvas.DrawBitmap(bitmap, new SKPoint(left + 50, top));
                            }
                        }

                        if (wind != null)
                        {
                            // The wind line pivots at the horizontal centre of the 500 px panel
                            // and at mid-height of the compass panel.
                            float centrePosition = width / 2 + left;
                            float compassCentre = (float)xteHeight / 2 + top;
                            
                            // A 180 px segment pointing straight up from the origin, so rotating
                            // it about the origin swings its tip around the pivot.
                            SKPoint[] skPoints = new SKPoint[2];
                            skPoints[0] = new SKPoint(0, 0);
                            skPoints[1] = new SKPoint(0, -180);

                            using (SKPaint pen = CreateWindinePaint(wind.Speed))
                            {
                                using (SKPath path = new SKPath())
                                {
                                    path.AddPoly(skPoints, false);            
                                    // Rotation runs before translation so the segment turns about
                                    // its own start point; in Skia's y-down space a positive angle
                                    // turns it clockwise, and 90 points it right.
                                    path.Transform(SKMatrix.CreateRotationDegrees(windAngle)); // rotate it around centre
                                    path.Transform(SKMatrix.CreateTranslation(centrePosition, compassCentre)); //offset into correct physical position
                                    sKCanvas.DrawPath(path, pen);
                                }
                            }

                            string windSpeed = string.Format(string.Format("Wnd {0} {1}", wind.Speed, wind.Units));
                            string windRef = string.Format("{0}  {1}", wind.Reference, wind.Angle);
                            SetRanges(wind.Units);

                            using (SKPaint textPaint = new SKPaint())
                            {
                                using (SKFont font = new SKFont(TypeFace, 24))
                                {
                                    sKCanvas.DrawText(windSpeed, sKRect.Left + rowX, top, font, textPaint);
                                    sKCanvas.DrawText(windRef, sKRect.Left + rowX + semiArcRadius, top, font, textPaint);
                                }
                            }
                        }

                        // Without a heading sentence the colour falls back to Unworthy and the
                        // text reads "HDG --".
                        TrafficLight trafficLight = TrafficLight.Unworthy;
                        if (InstrumentPanel.HeadingReceiver.Heading != null)
                        {
                            trafficLight = InstrumentPanel.HeadingReceiver.Heading.TrafficLight;
                        }

                        using (SKPaint instrumentPaint = SkiaInstrumentationUIHelper.GetBrush(trafficLight))
                        {
                            using (SKFont font = new SKFont())
                            {
                                string msg = "HDG --";
                                if (InstrumentPanel.HeadingReceiver?.Heading != null)
                                {
                                    msg = string.Format("HDG {0} {1} T", InstrumentPanel.HeadingReceiver.Heading.Reading, "°");
                                }
                                // The HDG and STW texts share a baseline 20 px below the compass
                                // panel; STW is offset 300 px to the right.
                                sKCanvas.DrawText(msg, sKRect.Left + rowX, top + xteHeight + 20, font, instrumentPaint);
                            }
                        }

                        // The STW text is drawn only when a water speed exists, so its "--"
                        // fallback never shows.
                        if (InstrumentPanel.SpeedLogReceiver.WaterSpeed != null)
                        {
                            trafficLight = InstrumentPanel.SpeedLogReceiver.WaterSpeed.TrafficLight;
                            using (SKPaint instrumentPaint = SkiaInstrumentationUIHelper.GetBrush(trafficLight))
                            {
                                using (SKFont font = new SKFont())
                                {
                                    string msg = "STW --";
                                    if (InstrumentPanel.SpeedLogReceiver.WaterSpeed != null)
                                    {
                                        msg = string.Format("STW {0} {1}", InstrumentPanel.SpeedLogReceiver.WaterSpeed.WaterSpeedKnots, "kn");
                                    }

                                    sKCanvas.DrawText(msg, sKRect.Left + rowX + semiArcRadius, top + xteHeight + 20, font, instrumentPaint);
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }

            return xteHeight;
        }

        public SKColor GetWindSpeedColor(double speed, string units)
        {
            double maxValue;

            // Each maximum equals the top of the last band in the matching range list (62.2 kn, 32
            // m/s, 115.2 km/h); any other unit string gives 0.
            if (units == "kn")
                maxValue = 62.203;
            else if (units == "m/s")
                maxValue = 32;
            else if (units == "km/h")
                maxValue = 115.2;
            else
                maxValue = 0;

            if (speed < maxValue)
            {
                double percent = speed / maxValue;
            }

            return SKColors.Red;
        }

        /// <summary>
        /// Returns 200 even when there is no echo sounder. With one, it draws a 450×150 scale box
        /// 25 px below top, a vertical axis with 0 and maximum labels, one horizontal bar per
        /// buffered reading, and the latest DPT text.
        /// </summary>
        private float LayoutDepthPanel(SKCanvas sKCanvas, float top, float left)
        {
            float depthPanelHeight = 0;
            try
            {
                //buffer of 25 pixels either side
                depthPanelHeight = 200;

                if (InstrumentPanel.EchoSounderReceiver != null)
                {
                    SKRect sKRect = default(SKRect);
                    sKRect.Top = top;
                    sKRect.Left = left;
                    sKRect.Size = new SKSize(width, depthPanelHeight);

                    using (SKPaint sKPaintFill = CreatePanelBackgroundPaint())
                    {
                        sKCanvas.DrawRect(sKRect, sKPaintFill);
                    }

                    SKRect scaleBg = default(SKRect);
                    //buffer from top 25 pixels
                    top = top + 25;
                    // top has already been moved down 25 px, so the scale box, the bars and the
                    // DPT text all measure from this inset.
                    scaleBg.Top = top;
                    scaleBg.Left = left;
                    float contentScaleHeight = 150;
                    scaleBg.Size = new SKSize(450, contentScaleHeight);

                    // The rounded rectangle is drawn over the square box in a lighter alpha, which
                    // softens its corners.
                    SKRoundRect sKRoundRect = new SKRoundRect(scaleBg, 20, 20);

                    using (SKPaint sKPaintFillscale = CreatePanelBackgroundPaint(100))
                    {
                        sKCanvas.DrawRect(scaleBg, sKPaintFillscale);

                        using (SKPaint sKPaintFillRound = CreatePanelBackgroundPaint(50))
                        {
                            sKCanvas.DrawRoundRect(sKRoundRect, sKPaintFillRound);
                        }
                    }
                    using (SKPaint scalePen = CreateDepthScalePen())
                    {
                        float scaleLeftPosition = 50;

                        SKPoint point1 = new SKPoint(left + scaleLeftPosition, top);
                        SKPoint point2 = new SKPoint(left + scaleLeftPosition, top + contentScaleHeight);
                        sKCanvas.DrawLine(point1, point2, scalePen);

                        // Both label anchors move 10 px right and 20 px down from the axis ends,
                        // so the "0 m" and maximum labels sit beside the axis.
                        point1.Offset(10, 20);
                        point2.Offset(10, 20);

                        SKPaint paintText = new SKPaint()
                        {
                            IsAntialias = true,
                        };

                        using (SKPaint textPaint = paintText)
                        {
                            using (SKFont font = new SKFont(TypeFace, 16))
                            {
                                sKCanvas.DrawText(text: "0 m", point1, font, textPaint);

                                // The maximum label is drawn before depthScaleMaxValue is
                                // recomputed below, so it shows the value from the previous call,
                                // and 0 on the first call.
                                sKCanvas.DrawText(text: string.Format(" {0:0.0} m ", depthScaleMaxValue), point2, font, textPaint);
                            }
                        }
                        using (SKPaint depthLinePen = CreateDepthLinePen())
                        {
                            double[] readings = InstrumentPanel.EchoSounderReceiver.Readings.GetItems();

                            if (readings.Length > 0)
                            {
                                // The scale maximum is 1.5 times the deepest buffered reading and
                                // at least 1 m. It is recomputed only when there are readings; an
                                // empty buffer keeps the previous value.
                                depthScaleMaxValue = readings.Max() * depthScaleFactor;

                                if (depthScaleMaxValue < 1)
                                {
                                    depthScaleMaxValue = 1;
                                }

                                int counter = 0;
                                foreach (var item in readings)
                                {
                                    // Each reading becomes a fraction of the scale, and bars go
                                    // downward from the top: with a 6 m maximum, a 4 m reading
                                    // gives 0.667 × 150 = 100 px.
                                    float factor = (float)(item / depthScaleMaxValue);

                                    float lineLength = (float)contentScaleHeight * factor;

                                    float barStartYPos = top;
                                    float barSpacing = 20;
                                    // Reading i draws a 20 px horizontal bar starting at left + 50
                                    // + 20·i, so the readings run left to right in buffer order.
                                    float barStartXPos = counter * barSpacing;

                                    float x1 = barStartXPos + left + scaleLeftPosition;
                                    float x = barStartYPos + lineLength;


                                    SKPoint skPoint1 = new SKPoint(x1, x);
                                    x1 = x1 + barSpacing;
                                    SKPoint skPoint2 = new SKPoint(x1, x);

                                    sKCanvas.DrawLine(skPoint1, skPoint2, depthLinePen);
                                    counter++;
                                }
                            }
                        }
                    }

                    if (InstrumentPanel.EchoSounderReceiver.Dpt != null)
                    {
                        using (SKPaint instrumentPaint = SkiaInstrumentationUIHelper.GetBrush(InstrumentPanel.EchoSounderReceiver.Dpt.TrafficLight))
                        {
                            using (SKFont font = new SKFont())
                            {
                                string msg = "DPT --";
                                if (InstrumentPanel.EchoSounderReceiver?.Dpt != null)
                                {
                                    msg = string.Format("DPT {0} {1}", InstrumentPanel.EchoSounderReceiver.Dpt.Meters, InstrumentPanel.EchoSounderReceiver.Dpt.MetersUnits);
                                }
                                // The latest depth text sits 200 px in and 75 px below the inset
                                // top, which puts it inside the scale box.
                                sKCanvas.DrawText(msg, left + 200, top + 75, font, instrumentPaint);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return depthPanelHeight;
        }

        private void SetRanges(string units)
        {
            if (units == "m/s")
                _= mpsRanges;
            else if (units == "km/h")
                _ = kmhRanges;
            else if (units == "kn")
                _ = knotsRanges;
            else
                _ = mpsRanges;
        }

        /// <summary>
        /// Exposes the presenter that Render uses for view width and globe viewer height.
        /// </summary>
        public GlobePresenter Presenter
        {
            get => presenter;
        }
    }
}
