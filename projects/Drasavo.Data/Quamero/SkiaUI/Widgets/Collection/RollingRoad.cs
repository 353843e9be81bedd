/*
 * Draws a 16:9 rolling-road navigation display: a lane in perspective whose white centre line
 * slides sideways with the vessel's cross-track deviation, plus text blocks for course and speed
 * over ground, position, waypoint ETA, distance and bearing to the waypoint, cross-track deviation
 * and heading. The constructor subscribes to the update events of the instrument panel's
 * cross-track device, heading receiver, two GPS receivers and manual fixing device. Each handler
 * caches the panel's current object in a field and raises OnRefresh so the host redraws. Draw
 * reads those cached fields plus the panel's vessel vector and clock, and Dispose removes the same
 * handlers.
 */
using System;
using Quamero.SkiaUI.Widgets.Helpers;
using SkiaSharp;
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Exec;

namespace Quamero.SkiaUI.Widgets.Collection
{
    public class RollingRoad : BaseWidget, IWidget
    {
        #region Widget Devices
        /// <summary>
        /// Cached from the panel by UpdateCrossTrack. While it is null, DrawHeader draws nothing
        /// and the road centre line stays at the middle.
        /// </summary>
        CrossTrackDevice crosstrack;
        HeadingReceiver headingReceiver;
        /// <summary>
        /// Last non-null fix taken from the panel. It gates the coloured COG/SOG values, the
        /// position block and the ETA.
        /// </summary>
        IFix lastFix;
        #endregion

        #region Constructor
        /// <summary>
        /// Each subscription is guarded by a null check on the panel, so a device that is absent at
        /// construction never feeds this widget, even if it appears later.
        /// </summary>
        public RollingRoad(int padding = 0)
        {
            Id = "rollingroad";
            Padding = padding;
            if (InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
            {
                var ws = InstrumentPanel.TheInstrumentPanel.CrossTrack;
                ws.OnUpdate += UpdateCrossTrack;
            }
            if (InstrumentPanel.TheInstrumentPanel.HeadingReceiver != null)
            {
                var ws = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.HeadingReceiver;
                ws.OnUpdate += UpdateHeadingReceiver;
            }
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
            {
                var gpsr = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver;
                gpsr.OnUpdate += UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver2 != null)
            {
                var gpsr2 = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver2;
                gpsr2.OnUpdate += UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.ManualFixingDevice != null)
            {
                var mfd = InstrumentPanel.TheInstrumentPanel.ManualFixingDevice;
                mfd.OnUpdate += UpdateDisplayFix;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Re-reads the panel rather than using event data, so the field holds whatever device the
        /// panel exposes at the moment of the update.
        /// </summary>
        void UpdateCrossTrack()
        {
            if (InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
            {
                crosstrack = InstrumentPanel.TheInstrumentPanel.CrossTrack;
                OnRefresh?.Invoke();
            }
        }

        void UpdateHeadingReceiver()
        {
            if (InstrumentPanel.TheInstrumentPanel.HeadingReceiver != null)
            {
                headingReceiver = InstrumentPanel.TheInstrumentPanel.HeadingReceiver;
                OnRefresh?.Invoke();
            }
        }

        /// <summary>
        /// Shared by both GPS receivers and the manual fixing device. A null LastFix is ignored, so
        /// the previous fix keeps being drawn instead of the display blanking.
        /// </summary>
        void UpdateDisplayFix()
        {
            IFix lf = InstrumentPanel.TheInstrumentPanel.LastFix;
            if (lf != null)
            {
                lastFix = lf;
                OnRefresh?.Invoke();
            }
        }
        #endregion

        #region Draw Methods
        public void Draw(SKCanvas canvas, SKImageInfo info)
        {
            canvas.Clear(BackgroundColor);
            CheckSizeChanged(info.Width, info.Height);
            if (IsSizeChanged)
            {
                // Width drives both axes: Height is forced to 9/16 of it whatever the surface
                // height. An 800-wide surface gives Height 450, and both scale ratios are 0.5, so
                // the 1600×900 virtual layout maps exactly.
                Width = info.Width;
                Height = info.Width * 9 / 16;
                VirtualWidth = 1600;
                VirtualHeight = 900;
                Scale = Math.Min(Width / VirtualWidth, Height / VirtualHeight);
                // The text helper is built from size and scale, so it is replaced, and the old one
                // disposed, whenever the size changes.
                if (helper != null)
                    helper.Dispose();
                helper = new WidgetTextHelper(Width, Height, Scale, Padding * Scale);
            }
            try
            {
                canvas.Clear(BackgroundColor);
                using (var paint = new SKPaint())
                {
                    paint.Color = BackgroundColor;
                    paint.IsStroke = false;
                    canvas.DrawRect(new SKRect(0, 0, VirtualWidth, VirtualHeight), paint);
                }
                // Order matters: DrawLines ends with a fade that erases existing pixels in the
                // upper half. The header must therefore be drawn afterwards to stay visible.
                DrawLines(canvas);
                DrawHeader(canvas);
            }
            catch (Exception ex)
            {
                // Errors while drawing are handed to ExceptionHandler instead of propagating out
                // of the paint call.
                new ExceptionHandler(ex);
            }
        }

        void DrawHeader(SKCanvas canvas)
        {
            // Nothing in the header appears until the first cross-track update has cached the
            // device. From here on the vessel vector is read without a null check.
            if (crosstrack != null)
            {
                IVesselVector vesselVector = InstrumentPanel.TheInstrumentPanel.VesselVector;

                // Until a fix arrives, COG and SOG show a dimmed 0.0 placeholder. With a fix, both
                // take the fix's traffic-light colour.
                WTOptions cogoptions = new WTOptions(WTPosition.A1_4) { VALUE = "0.0", UNITS = "T", VALUE_COLOUR = SKColors.White.WithAlpha(33), UNITS_COLOUR = SKColors.White.WithAlpha(33) };
                WTOptions sogoptions = new WTOptions(WTPosition.A1_4) { VALUE = "0.0", UNITS = vesselVector.SpeedType, VALUE_COLOUR = SKColors.White.WithAlpha(33), UNITS_COLOUR = SKColors.White.WithAlpha(33) };
                if (lastFix != null)
                {
                    SKColor trafficlightcolour = WidgetHelper.GetBrush(lastFix.TrafficLight).Color;
                    cogoptions.VALUE = string.Format("{0:0.0}{1}", vesselVector.Course, "°");
                    cogoptions.VALUE_COLOUR = trafficlightcolour;
                    cogoptions.UNITS_COLOUR = trafficlightcolour;

                    sogoptions.VALUE = string.Format("{0:0.0}", vesselVector.Speed);
                    sogoptions.VALUE_COLOUR = trafficlightcolour;
                    sogoptions.UNITS_COLOUR = trafficlightcolour;

                    GeogPosition tgeog = lastFix.GeogPosition;
                    GPoint tgpt = new GPoint(tgeog.Longitude, tgeog.Latitude);
                    string tlat = GeogPosition.FormatAsLatToString(tgpt);
                    string tlon = GeogPosition.FormatAsLongToString(tgpt);

                    WTOptions latoptions = new WTOptions(WTPosition.A2_4) { INFO = tlat, SCALE = 1.6f };
                    WTOptions lonoptions = new WTOptions(WTPosition.A2_4) { INFO = tlon, SCALE = 1.6f };
                    WTOptions csoptions = new WTOptions(WTPosition.A2_4) { INFO = "VESSEL POSITION", INFO_COLOUR = SKColors.Gray };
                    helper.DrawBlock(canvas, csoptions, 0, 0);
                    helper.DrawBlock(canvas, latoptions, 0, (int)(60 * Scale));
                    helper.DrawBlock(canvas, lonoptions, 0, (int)(120 * Scale));

                    // Requiring speed above zero avoids dividing by zero and skips the ETA while
                    // stationary.
                    if (crosstrack.SelectedRoutePoint != null && vesselVector.Speed > 0)
                    {
                        // The distance-over-speed quotient is used as hours. For example, 12 over
                        // 6 adds 2 hours to the time receiver's current time.
                        double etaTime = lastFix.GeogPosition.RLDistTo(crosstrack.SelectedRoutePoint.NextRoutePoint) / vesselVector.Speed;
                        DateTime etaDateTime = InstrumentPanel.TheInstrumentPanel.TimeReceiver.TimeNow.AddHours(etaTime);

                        var tetadate = etaDateTime.ToString("dd MMM yyyy").ToUpper();
                        var tetatime = etaDateTime.ToString("HH:mm:ss");

                        WTOptions etadateoptions = new WTOptions(WTPosition.A3_4) { INFO = tetadate, SCALE = 1.6f };
                        WTOptions etatimeoptions = new WTOptions(WTPosition.A3_4) { INFO = tetatime, SCALE = 1.6f };
                        WTOptions etalboptions = new WTOptions(WTPosition.A3_4) { INFO = "WPT ETA", INFO_COLOUR = SKColors.Gray };
                        helper.DrawBlock(canvas, etalboptions, 0, 0);
                        helper.DrawBlock(canvas, etadateoptions, 0, (int)(60 * Scale));
                        helper.DrawBlock(canvas, etatimeoptions, 0, (int)(120 * Scale));
                    }
                }

                WTOptions cslboptions = new WTOptions(WTPosition.A1_4) { INFO = "COG & SOG", INFO_COLOUR = SKColors.Gray };
                helper.DrawBlock(canvas, cslboptions, 0, 0);

                helper.DrawBlock(canvas, cogoptions, 0, (int)(60 * Scale));
                helper.DrawBlock(canvas, sogoptions, 0, (int)(160 * Scale));

                if (crosstrack.SelectedRoutePoint != null)
                {
                    RoutePoint htrp = crosstrack.SelectedRoutePoint.NextRoutePoint;

                    WTOptions btwoptions = new WTOptions(WTPosition.D1_4);
                    // Below one nautical mile the distance shows in metres with one decimal, so
                    // 850 shows as 850.0 m. Otherwise it is divided by the constant and shown in
                    // NM with two decimals, so twice the constant gives 2.00 NM. This value goes
                    // into btwoptions and is drawn at offset 160.
                    bool metres = Math.Abs(crosstrack.DistanceToWaypoint) < GeogPosition.METERSinNAUTICALMILE;
                    btwoptions.VALUE = metres ? string.Format("{0:0.0}", crosstrack.DistanceToWaypoint) : string.Format("{0:0.00}", crosstrack.DistanceToWaypoint / GeogPosition.METERSinNAUTICALMILE);
                    WTOptions dlboptions = new WTOptions(WTPosition.D1_4) { INFO = "BTW & DTW", INFO_COLOUR = SKColors.Gray };
                    btwoptions.UNITS = metres ? "m" : "NM";
                    helper.DrawBlock(canvas, dlboptions, 0, 0);
                    helper.DrawBlock(canvas, btwoptions, 0, (int)(160 * Scale));

                    if (htrp != null)
                    {
                        // The bearing is zero-padded to three integer digits, so 7.4 shows as
                        // 007.4°. It is drawn at offset 60, above the distance.
                        WTOptions dtwoptions = new WTOptions(WTPosition.D1_4)
                        {
                            VALUE = string.Format("{0:000.0}{1}", crosstrack.BrgToWaypoint, "°"),
                            UNITS = string.Format("T")
                        };
                        WTOptions fwoptions = new WTOptions(WTPosition.B2_3) { INFO = string.Format("WAYPOINT {0}", htrp.Number), INFO_COLOUR = SKColors.Gray, SCALE = 1.6f };

                        helper.DrawBlock(canvas, dtwoptions, 0, (int)(60 * Scale));
                        helper.DrawBlock(canvas, fwoptions, 0, 0);

                        // The waypoint after the next one is shown faded, 35 virtual units above
                        // the next waypoint's label.
                        RoutePoint ntrp = htrp.NextRoutePoint;
                        if (ntrp != null)
                        {
                            WTOptions twoptions = new WTOptions(WTPosition.B2_3) { INFO = string.Format("WAYPOINT {0}", ntrp.Number), INFO_COLOUR = SKColors.Gray.WithAlpha(66) };
                            helper.DrawBlock(canvas, twoptions, 0, (int)(-35 * Scale));
                        }
                    }

                    SKColor trafficlightcolour = WidgetHelper.GetBrush(crosstrack.TrafficLight).Color;

                    WTOptions xtdoptions = new WTOptions(WTPosition.A2_3) { INFO = "XTD", VALUE_COLOUR = SKColors.White.WithAlpha(33), UNITS_COLOUR = SKColors.White.WithAlpha(33), INFO_COLOUR = SKColors.Gray };
                    // The XTD value and unit are filled in only once the first waypoint is passed.
                    // Before that, only the label is drawn, with dimmed value colours.
                    if (crosstrack.IsPassedFirstWayPoint)
                    {
                        bool metresxtd = Math.Abs(crosstrack.CrossTrackDeviation) < GeogPosition.METERSinNAUTICALMILE;
                        xtdoptions.VALUE = metresxtd ? string.Format("{0:0.0}", crosstrack.CrossTrackDeviation) : string.Format("{0:0.00}", crosstrack.CrossTrackDeviation / GeogPosition.METERSinNAUTICALMILE);
                        xtdoptions.UNITS = metresxtd ? "m" : "NM";
                        xtdoptions.VALUE_COLOUR = trafficlightcolour;
                        xtdoptions.UNITS_COLOUR = trafficlightcolour;
                    }
                    helper.DrawBlock(canvas, xtdoptions, 0, 0);
                }

                WTOptions hdtoptions = new WTOptions(WTPosition.C2_3) { VALUE = "0.0", UNITS = "T", INFO = "HDG", VALUE_COLOUR = SKColors.White.WithAlpha(33), UNITS_COLOUR = SKColors.White.WithAlpha(33), INFO_COLOUR = SKColors.Gray };
                // Heading falls back to a dimmed 0.0 placeholder unless both the receiver and its
                // Heading reading exist.
                if (headingReceiver != null && headingReceiver.Heading != null)
                {
                    SKColor trafficlightcolour = WidgetHelper.GetBrush(headingReceiver.Heading.TrafficLight).Color;

                    hdtoptions.VALUE = string.Format("{0:0.0}{1}", headingReceiver.Heading.Reading, "°");
                    hdtoptions.VALUE_COLOUR = trafficlightcolour;
                    hdtoptions.UNITS_COLOUR = trafficlightcolour;
                }
                helper.DrawBlock(canvas, hdtoptions, 0, 0);

                // The minus and plus threshold labels mark the road edges: DrawLines puts the
                // centre line on the left edge when deviation equals minus AlertThreshold, and on
                // the right edge when it equals plus AlertThreshold.
                WTOptions rollingscaleminus = new WTOptions(WTPosition.A4_4) { INFO = string.Format("-{0}", crosstrack.AlertThreshold), SCALE = 1.6f };
                helper.DrawBlock(canvas, rollingscaleminus, 0, 0);

                WTOptions rollingscaleplus = new WTOptions(WTPosition.D4_4) { INFO = string.Format("+{0}", crosstrack.AlertThreshold), SCALE = 1.6f };
                helper.DrawBlock(canvas, rollingscaleplus, 0, 0);
            }
        }

        /// <summary>
        /// Draws the lane in 1600×900 virtual units under a perspective transform, then fades the
        /// result in pixel space.
        /// </summary>
        void DrawLines(SKCanvas canvas)
        {
            canvas.Save();

            // Centres the scaled virtual area horizontally and places 30% of any vertical slack
            // above it.
            canvas.Translate((Width - VirtualWidth * Scale) / 2, (Height - VirtualHeight * Scale) * 0.3f);
            canvas.Scale(Scale);
            // Perspective is applied about the bottom centre (800, 900): translate it to the
            // origin, tilt, then translate back. With Persp1 = -3.4/1600, the lines' far end at y
            // -3600 is offset -4500 and gets w = 1 + 4500·3.4/1600 ≈ 10.56. Lines therefore
            // converge toward the centre while the bottom edge stays unchanged.
            SKPoint center = new SKPoint(VirtualWidth / 2, VirtualHeight);
            SKMatrix persp = SKMatrix.CreateIdentity();
            persp.Persp1 = -3.4f / VirtualWidth;
            var matrix = SKMatrix.CreateTranslation(-center.X, -center.Y);
            matrix = matrix.PostConcat(persp);
            matrix = matrix.PostConcat(SKMatrix.CreateTranslation(center.X, center.Y));
            canvas.Concat(ref matrix);
            // The rect spans from four virtual heights above the area down to its bottom. Its
            // sides are set in the loop from the two edge lines.
            SKRect rect = SKRect.Empty;
            rect.Top = -VirtualHeight * 4;
            rect.Bottom = VirtualHeight;

            SKPaint paint = new SKPaint { IsAntialias = true, Color = SKColors.White, StrokeWidth = 30 * Scale };
            using (paint)
            {
                float rolling = 0;
                if (crosstrack != null)
                {
                    // Deviation as a fraction of AlertThreshold is mapped onto half the width.
                    // Deviation 50 with threshold 100 gives perc 50 and rolling 400, moving the
                    // centre line from x 800 to 1200.
                    float perc = (float)(crosstrack.CrossTrackDeviation * 100 / crosstrack.AlertThreshold);
                    rolling = VirtualWidth / 2 * perc / 100;
                }
                float x;
                float y = VirtualHeight;
                SKPoint s;
                SKPoint e;

                x = VirtualWidth / 2 + rolling;
                s = new SKPoint(x, y);
                e = new SKPoint(x, -y * 4);
                paint.Color = SKColors.White;
                canvas.DrawLine(s, e, paint);

                // Lines sit at x = (i-1)·160, from -4160 to 5600, so the grid reaches well past
                // both sides once perspective narrows it. Lines i = 1 and 11 are the road edges at
                // 0 and 1600, and i = 6 is the dashed centre at 800. Lines between them are drawn
                // transparent, and all others dim white.
                float step = VirtualWidth / 10;
                for (int i = -25; i < 37; i++)
                {
                    x = i * step - step;
                    s = new SKPoint(x, y);
                    e = new SKPoint(x, -y * 4);
                    if (i == 1 || i == 11)
                    {
                        paint.Color = SKColors.YellowGreen;
                        if (i == 1)
                            rect.Left = x;
                        if (i == 11)
                            rect.Right = x;
                    }
                    else if (i == 6)
                    {
                        paint.Color = SKColors.YellowGreen.WithAlpha(66);
                        paint.PathEffect = SKPathEffect.CreateDash(new[] { 200 * Scale, 200 * Scale }, 0);
                    }
                    else if ((i > 1 && i < 6) || (i > 6 && i < 11))
                    {
                        paint.Color = SKColors.Transparent;
                    }
                    else
                        paint.Color = SKColors.White.WithAlpha(50);
                    canvas.DrawLine(s, e, paint);
                    // Clearing the dash after every line keeps it on the centre line only.
                    paint.PathEffect = null;
                }
                // Fills the road between the two edge lines with a faint tint, under the same
                // perspective.
                paint.IsStroke = false;
                paint.Color = SKColors.YellowGreen.WithAlpha(20);
                canvas.DrawRect(rect, paint);
            }

            // Restores before the fade so the gradient works in untransformed pixel coordinates.
            canvas.Restore();

            // DstIn keeps existing pixels scaled by the gradient's alpha. Clamp makes everything
            // above Height/2 fully transparent. Alpha rises to full at 0.65·Height, stays full to
            // 0.9·Height and drops to zero at Height.
            using (var fadePaint = new SKPaint
            {
                BlendMode = SKBlendMode.DstIn,
                Shader = SKShader.CreateLinearGradient(
                    new SKPoint(0, Height / 2),
                    new SKPoint(0, Height),
                    new[] { SKColors.Transparent, SKColors.Black, SKColors.Black, SKColors.Transparent },
                    new[] { 0f, 0.3f, 0.8f, 1f },
                    SKShaderTileMode.Clamp)
            })
                canvas.DrawRect(new SKRect(0, 0, Width, Height), fadePaint);

        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Removes the same handlers the constructor added, so the panel's devices no longer call
        /// into this widget or keep it reachable, then clears the cached objects.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
            {
                var ws = InstrumentPanel.TheInstrumentPanel.CrossTrack;
                ws.OnUpdate -= UpdateCrossTrack;
            }
            crosstrack = null;
            if (InstrumentPanel.TheInstrumentPanel.HeadingReceiver != null)
            {
                var ws = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.HeadingReceiver;
                ws.OnUpdate -= UpdateHeadingReceiver;
            }
            headingReceiver = null;
            lastFix = null;
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
            {
                var gpsr = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver;
                gpsr.OnUpdate -= UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver2 != null)
            {
                var gpsr2 = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver2;
                gpsr2.OnUpdate -= UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.ManualFixingDevice != null)
            {
                var mfd = InstrumentPanel.TheInstrumentPanel.ManualFixingDevice;
                mfd.OnUpdate -= UpdateDisplayFix;
            }
        }
        #endregion
    }
}
