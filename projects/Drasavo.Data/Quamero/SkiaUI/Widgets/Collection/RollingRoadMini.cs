/*
 * Draws a compact cross-track display: a perspective road whose white line shifts with the ship's
 * deviation, plus readouts of XTD, distance to the waypoint and the next two waypoints. The
 * constructor subscribes to the instrument panel's cross-track device. Each update caches that
 * device and asks for a redraw through OnRefresh, and Dispose unsubscribes. Draw recomputes the
 * sizes and text helper when the canvas changes, then paints the road before the header, so the
 * fade mask over the road leaves the text alone. Until the first update arrives, no header is
 * drawn and the line sits centred.
 */
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.Widgets.Helpers;
using SkiaSharp;
using System;
using System.Linq;
using static Quamero.SkiaUI.Widgets.Helpers.WidgetTextHelper;

namespace Quamero.SkiaUI.Widgets.Collection
{
    public class RollingRoadMini 
        : BaseWidget, IWidget
    {
        #region Ctor

        /// <summary>
        /// Set only by UpdateCrossTrack, so it stays null until the device first reports; drawing
        /// checks it before each use.
        /// </summary>
        private CrossTrackDevice crosstrack = null;

        public RollingRoadMini(int padding = 0)
        {
            this.Id = "rollingroadmini";
            this.Padding = padding;

            // If the panel or its device is absent at construction, nothing is subscribed and the
            // widget never receives data.
            if (InstrumentPanel.TheInstrumentPanel?.CrossTrack != null)
            {
                var crossTrack = InstrumentPanel.TheInstrumentPanel.CrossTrack;
                crossTrack.OnUpdate += this.UpdateCrossTrack;
            }

        }

        private void UpdateCrossTrack()
        {
            if (InstrumentPanel.TheInstrumentPanel?.CrossTrack != null)
            {
                crosstrack = InstrumentPanel.TheInstrumentPanel.CrossTrack;
                OnRefresh?.Invoke();
            }
        }
        #endregion

        #region Drawing
        public void Draw(SKCanvas canvas, SKImageInfo info)
        {
            canvas.Clear(BackgroundColor);
            this.CheckSizeChanged(info.Width, info.Height);
            // Sizes come from the width alone at a 16:9 ratio and map onto a 1600×900 virtual
            // space. For example, a 3200-pixel-wide canvas gives Height 1800 and Scale 2. The old
            // text helper is disposed because it was built for the previous size.
            if (IsSizeChanged)
            {
                Width = info.Width;
                Height = info.Width*9/16;
                VirtualWidth = 1600;
                VirtualHeight = 900;
                Scale = Math.Min(Width / VirtualWidth, Height / VirtualHeight);
                helper?.Dispose();
                helper = new Helpers.WidgetTextHelper(this.Width, this.Height, this.Scale, Padding * Scale);
            }

            // Exceptions while drawing go to ExceptionHandler instead of reaching the caller.
            try
            {

                canvas.Clear(BackgroundColor);

                using (var paint = new SKPaint())
                {
                    paint.Color = BackgroundColor; // Background color
                    paint.IsStroke = false; // Filled style
                    canvas.DrawRect(new SKRect(0, 0, VirtualWidth, VirtualHeight), paint);
                }

                // Lines come first: DrawLines ends with a mask that clears or fades what is
                // already on the canvas, and that mask would also hit the header if the header
                // were drawn earlier.
                this.DrawLines(canvas);
                this.DrawHeader(canvas);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        private void DrawHeader(SKCanvas canvas)
        {
            // Nothing is drawn without a device and a selected route point.
            if (crosstrack!=null && crosstrack.SelectedRoutePoint!=null)
            {
                var trafficLightSentiment = WidgetHelper.GetBrush(crosstrack.TrafficLight).Color;
                // Next XTD
                // if abs value is less than 1NM then UNITS      = "m";
                var options = new WTOptions(WTPosition.A1_3)
                {
                    INFO = "XTD",
                    VALUE_COLOUR = SKColors.White.WithAlpha(33),
                    UNITS_COLOUR = SKColors.White.WithAlpha(33),
                    SCALE = 1.4f,

                };


                // Before the first waypoint is passed, the XTD block keeps its faint default
                // colours and shows no value; afterwards it shows the deviation in the
                // traffic-light colour.
                if (crosstrack.IsPassedFirstWayPoint)
                {
                    // Values under 1852 m (one nautical mile) show in metres, larger ones in NM:
                    // 950 gives "950.0" m and 2778 gives "1.50" NM. The test uses the absolute
                    // value, so a negative deviation keeps its sign in the text.
                    var isOneNM = Math.Abs(crosstrack.CrossTrackDeviation) < 1852d;
                    options.VALUE = (isOneNM ? $"{crosstrack.CrossTrackDeviation:0.0}" : $"{(crosstrack.CrossTrackDeviation / 1852d):0.00}");

                    options.UNITS = (isOneNM ? $"m" : $"NM");

                    options.VALUE_COLOUR = trafficLightSentiment;
                    options.UNITS_COLOUR = trafficLightSentiment;
                }

                helper.DrawBlock(canvas, options);

                var nextWayPoint = crosstrack.SelectedRoutePoint.NextRoutePoint;
                // Next DWOL
                // if abs value is less than 1NM then UNITS      = "m";
                var distToWayPoint = Math.Abs(crosstrack.DistanceToWaypoint) < 1852d;
                // Distance to waypoint uses the same metre/NM switch, but without a colour change.
                var options2 = new WTOptions(WTPosition.C1_3)
                {
                    VALUE = (distToWayPoint ? $"{crosstrack.DistanceToWaypoint:0.0}" : $"{(crosstrack.DistanceToWaypoint / 1852d):0.00}"),
                    UNITS = (distToWayPoint ? $"m" : $"NM"),
                    INFO = "DWOL",
                    SCALE = 1.4f,


                };

                helper.DrawBlock(canvas, options2);




                // The next waypoint's number is drawn in the B2_3 slot. The one after it goes in
                // the same slot, shifted 45 scaled pixels up and fainter.
                if (nextWayPoint != null)
                {
                    var wp1 = new WTOptions(WTPosition.B2_3)
                    {
                        INFO = $"WAYPOINT {nextWayPoint.Number}",
                        INFO_COLOUR = SKColors.Gray,
                        SCALE = 1.6f,

                    };

                    helper.DrawBlock(canvas, wp1);

                    var wp2 = nextWayPoint.NextRoutePoint;

                    if (wp2 != null)
                    {
                        var wp2opt = new WTOptions(WTPosition.B2_3)
                        {
                            INFO = $"WAYPOINT {wp2.Number}",
                            INFO_COLOUR = SKColors.Gray.WithAlpha(66),

                        };

                        helper.DrawBlock(canvas, wp2opt, 0, (int)(-45*Scale));
                    }
                }

                // The alert threshold labels the left and right limits, matching the road edges
                // that the deviation line reaches at the full threshold.
                var dev1 = new WTOptions(WTPosition.A4_4)
                {
                    INFO = $"-{crosstrack.AlertThreshold}",
                    SCALE = 1.6f,
                };

                helper.DrawBlock(canvas, dev1);

                var dev2 = new WTOptions(WTPosition.D4_4)
                {
                    INFO = $"+{crosstrack.AlertThreshold}",
                    SCALE = 1.6f,
                };

                helper.DrawBlock(canvas, dev2);
            }
        }

        private void DrawLines(SKCanvas canvas)
        {
            canvas.Save();
            // Centres the scaled 1600×900 space horizontally and leaves 30% of the spare height
            // above it.
            canvas.Translate((Width - (VirtualWidth * Scale)) / 2, (Height - (VirtualHeight * Scale)) * 0.3f);
            canvas.Scale(Scale);

            // Choose a vanishing point (bottom center of the canvas)
            var vanishingPoint = new SKPoint(VirtualWidth / 2f, VirtualHeight *1f ); // Near the bottom center

            // Apply perspective transformation (UV Warping)
            var perspectiveMatrix = SKMatrix.CreateIdentity();

            // Apply Perspective Projection
            perspectiveMatrix.Persp1 = -3.4f / VirtualWidth; // Controls depth scaling
            

            // Apply transformation: Move → Warp → Move Back
            var transform = SKMatrix.CreateTranslation(-vanishingPoint.X, -vanishingPoint.Y);
            // Moving the vanishing point to the origin first keeps the bottom row unchanged. The
            // divisor is 1 + Persp1·(y − 900), so y = 900 keeps it at 1, while y = −3600 gives
            // about 10.56. That shrinks the far end of every line roughly tenfold toward x = 800.
            transform = transform.PostConcat(perspectiveMatrix);
            transform = transform.PostConcat(SKMatrix.CreateTranslation(vanishingPoint.X, vanishingPoint.Y));

            // Apply transformation to the canvas
            canvas.Concat(ref transform);

            // Define the bounding box for the shadow area
            SKRect shadowRect = SKRect.Empty;
            // The shadow spans the same vertical range as the lines, from 900 up to −3600 before
            // perspective; its sides are set inside the grid loop.
            shadowRect.Top = -VirtualHeight * 4f; // Top of the line
            shadowRect.Bottom = VirtualHeight;  // Bottom of the line


            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = SKColors.White;
                paint.StrokeWidth = 30*Scale;

                float dev = 0;
                if (crosstrack != null)
                {
                   // Deviation as a percentage of the threshold, mapped so that 100% reaches a
                   // road edge. Example: threshold 100 and XTD 50 give d = 50, dev = 400 and x =
                   // 1200, halfway between the centre and the right edge at 1600.
                   var d = (float)((float)crosstrack.CrossTrackDeviation * 100f / crosstrack.AlertThreshold);
                    dev = (VirtualWidth / 2f) * d / 100f;
                }

                var x = (VirtualWidth / 2f) + dev;
                var y = VirtualHeight;

                var point = new SKPoint(x, y);
                var point2 = new SKPoint(x, -y * 4f);

                paint.Color = SKColors.White;
                canvas.DrawLine(point, point2, paint);

                // step is 160 and _x = (i − 1)·160, so i = 1 gives 0, i = 6 gives 800 and i = 11
                // gives 1600: the two road edges and the centre. The range from −25 to 36 covers x
                // = −4160 to 5600, wide enough that lines beyond the edges still show where
                // perspective narrows the far end.
                var step = VirtualWidth / 10f;

                for (int i = -25; i < 37; i++)
                {
                    var _x = i * step - step;
                    point = new SKPoint(_x, y);
                    point2 = new SKPoint(_x, -y * 4f);
                    // Edges are solid yellow-green and also set the shadow's sides; the centre
                    // line is a faint dash; lines strictly between edge and centre are
                    // transparent; all others are faint white.
                    if (i == 1 || i == 11)
                    {
                        // Main line left
                        paint.Color = SKColors.YellowGreen;
                        if (i == 1)
                        {
                            shadowRect.Left = _x;
                        }
                        if (i == 11)
                        {
                            shadowRect.Right = _x;
                        }

                    }
                    else if (i == 6)
                    {
                        // Main line middle
                        paint.Color = SKColors.YellowGreen.WithAlpha(66);

                        // Create a dash pattern: equal dash and gap
                        paint.PathEffect = SKPathEffect.CreateDash(new float[] { 200*Scale, 200*Scale }, 0);
                    }
                    else if ((i > 1 && i < 6) || (i > 6 && i < 11))
                    {
                        // Lines between left side transparent
                        paint.Color = SKColors.Transparent;
                    }
                    else
                    {
                        // Other lines
                        paint.Color = SKColors.White.WithAlpha(50);
                    }
                    canvas.DrawLine(point, point2, paint);
                    // Resets the dash so that it applies to the centre line only.
                    paint.PathEffect = null;
                }

                // Draw the shadow rectangle
                paint.IsStroke = false;
                paint.Color = SKColors.YellowGreen.WithAlpha(20);
                // A translucent fill between the road edges (0 to 1600) marks the lane, in the
                // same warped space as the lines.
                canvas.DrawRect(shadowRect, paint);
            }
            // Restore removes the warp, so the mask below works in plain pixel coordinates.
            canvas.Restore();

            using (var paint = new SKPaint())
            using (var gradient = SKShader.CreateLinearGradient(
            new SKPoint(0, (Height / 2)),
            new SKPoint(0, Height),
            new SKColor[] {
                    SKColors.Transparent,  // Transparent at half height
                    SKColors.Black,
                    SKColors.Black,
                    SKColors.Transparent   // Transparent at full height
            },
            new float[] {
                    0f,
                    0.3f,
                    0.8f,
                    1f
            },
            SKShaderTileMode.Clamp))
            {
                // DstIn keeps the existing pixels scaled by the gradient's alpha. With Clamp,
                // everything above Height/2 takes the first stop and is cleared. In the lower
                // half, content fades in up to 30%, stays fully visible to 80% and fades out
                // toward the bottom.
                paint.BlendMode = SKBlendMode.DstIn;
                paint.Shader = gradient;
                canvas.DrawRect(new SKRect(0, 0, Width, Height), paint);
            }
        }
        #endregion Drawing
        public override void Dispose()
        {
            base.Dispose();
            // The handler is removed from the panel's device, the one the constructor subscribed
            // to, even if no update ever arrived.
            if (InstrumentPanel.TheInstrumentPanel?.CrossTrack != null)
            {
                InstrumentPanel.TheInstrumentPanel.CrossTrack.OnUpdate -= this.UpdateCrossTrack;
            }
            // With no cached device, a later draw shows no header and a centred line.
            crosstrack = null;
        }
    } // RollingRoadMini
}
