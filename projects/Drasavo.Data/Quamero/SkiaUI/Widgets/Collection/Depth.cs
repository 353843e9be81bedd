/*
 * Shows the echo sounder's depth as a numeric readout plus a rolling graph of recent readings
 * drawn over a background image. The constructor subscribes to the panel's echo sounder updates.
 * On each update the handler stores the current reading, appends it to a bounded queue and asks
 * for a refresh. Each Draw reloads the image from an SVG or PNG asset at the current size and
 * rebuilds the scale and text helper. It then draws the image and track, followed by the readout.
 * The queue and the reading are written by the update handler and read while drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.Widgets.Helpers;

namespace Quamero.SkiaUI.Widgets.Collection
{
    public class Depth : BaseWidget, IWidget
    {
        /// <summary>
        /// Holds recent depth readings in metres, oldest first, capped at 35 by the update handler;
        /// 35 is also the number of steps the track fills across the image.
        /// </summary>
        readonly Queue<double> depthTrack = new Queue<double>();
        /// <summary>
        /// Latest reading while the echo sounder is receiving; set to null when it stops, which
        /// makes DrawData show the dimmed placeholder.
        /// </summary>
        IDpt depth = null;

        string filePathDepth;

        /// <summary>
        /// Rebuilt on every Draw and disposed before replacement and in Dispose; stays null when
        /// loading fails, so DrawBackground then draws neither image nor track.
        /// </summary>
        SKBitmap depthBitmap;

        bool useSVG;
        
        public Depth(bool useSVG = true, string assetsPath = null)
        {
            Id = "depth";
            this.useSVG = useSVG;

            // With no assetsPath the image is looked up under the process working directory, e.g.
            // <cwd>/Images/depth.svg.
            string pathParent = assetsPath ?? System.Environment.CurrentDirectory;
            filePathDepth = System.IO.Path.Combine(pathParent, "Images", useSVG ? "depth.svg" : "depth.png");
            
            var panel = InstrumentPanel.TheInstrumentPanel;
            // The subscription is made only if a receiver exists at construction; the handler
            // reads the receiver from the panel again on each update.
            if (panel.EchoSounderReceiver != null)
            {
                var dptReceiver = panel.EchoSounderReceiver;
                dptReceiver.OnUpdate += delegate
                {
                    var receiver = panel.EchoSounderReceiver;
                    if (receiver.IsReceiving)
                    {
                        depth = receiver.Dpt;
                        depthTrack.Enqueue(receiver.Dpt.Meters);
                        // Drops the oldest reading once a 36th arrives, keeping a rolling window
                        // of 35.
                        if (depthTrack.Count > 35)
                        {
                            depthTrack.Dequeue();
                        }
                    }
                    else
                    {
                        // The track is kept when reception stops; only the numeric readout is
                        // cleared.
                        depth = null;
                    }

                    // A refresh is requested on every update, receiving or not, so the widget
                    // redraws in both cases.
                    OnRefresh?.Invoke();
                };
            }
        }

        public void Draw(SKCanvas canvas, SKImageInfo info)
        {
            canvas.Clear(BackgroundColor);
            Width = info.Width;
            // Height follows the width, so the bitmap below is Width by Width/2.
            Height = info.Width;

            try {
                // Releases the previous frame's bitmap before building a new one at Width by
                // Height/2.
                depthBitmap?.Dispose();
                depthBitmap = null;
                if (useSVG)
                {
                    using (var img = Helpers.WidgetHelper.CreateBitmapFromSvg(filePathDepth, Width, Height / 2))
                    {
                        depthBitmap = SKBitmap.FromImage(img);
                    }
                } else
                {
                    var source = SKBitmap.Decode(filePathDepth);
                    var destInfo = new SKImageInfo(Width, Height / 2);
                    depthBitmap = new SKBitmap(destInfo);
                    // Mitchell cubic resampling scales the decoded PNG into the preallocated
                    // target, and the decoded source is released right after.
                    source.ScalePixels(depthBitmap, new SKSamplingOptions(SKCubicResampler.Mitchell));
                    source.Dispose();
                }
            } catch (Exception exc)
            {
                new ExceptionHandler(exc);
            }

            VirtualWidth = 500f;
            VirtualHeight = 500f;
            // Both virtual sides are 500, so a 1000-wide canvas gives Scale 2.
            Scale = Math.Min(Width / VirtualWidth, Height / VirtualHeight);
            
            helper?.Dispose();
            helper = new WidgetTextHelper(Width, Height, Scale);

            DrawBackground(canvas);
            DrawData(canvas);
        }
        void DrawBackground(SKCanvas canvas)
        {
            if (depthBitmap == null) return;

            try
            {
                int background_img_width = depthBitmap.Width;
                int background_img_height = depthBitmap.Height;

                canvas.Save();
                // Centres the bitmap horizontally and draws it from the top edge.
                canvas.Translate(Width / 2 - (background_img_width / 2), 0);
                canvas.DrawBitmap(depthBitmap, new SKPoint(0, 0));
                canvas.Restore();

                // track
                canvas.Save();

                // Both labels fall back to 0 for an empty track.
                double min = depthTrack.Count == 0 ? 0 : depthTrack.Min();
                double max = depthTrack.Count == 0 ? 0 : depthTrack.Max();

                // The image width is split into 40 steps and samples start at step 5, so the 35th
                // sample spans steps 39 to 40 and ends at the right edge.
                float range = background_img_width / 40f;
                int start_index = 5;

                using (var paintText = new SKPaint { Color = SKColors.White, TextSize = helper.Small, IsAntialias = true })
                using (var paint = new SKPaint { Color = SKColors.Gray, StrokeWidth = 2, IsAntialias = true, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round, Style = SKPaintStyle.Stroke })
                {
                    // Vertical axis inset 2.5 steps from the top and bottom. The minimum is
                    // labelled at its top and the maximum at its bottom, so depth grows downward.
                    canvas.DrawLine(range, range * 2.5f, range, background_img_height - (range * 2.5f), paint);

                    canvas.DrawText(min.ToString(), range, range * 2, paintText);
                    canvas.DrawText(max.ToString(), range, background_img_height - range, paintText);

                    var LastPoint = new SKPoint(-1, -1);

                    for (int i = 0; i < depthTrack.Count; i++)
                    {
                        // Depth maps linearly to height, with the deepest reading at the bottom
                        // edge: max 20 m, reading 10 m and an image 200 high give y = 100.
                        var y = (float)(depthTrack.ElementAt(i) * 100 / max) * background_img_height / 100;
                        var x1 = (i + start_index) * range;
                        var x2 = x1 + range;

                        var p1 = new SKPoint(x1, y);
                        var p2 = new SKPoint(x2, y);
                        // The first sample has no predecessor; each later one gets a vertical
                        // connector from the previous segment's end.
                        if (LastPoint.X != -1 && LastPoint.Y != -1)
                        {
                            canvas.DrawLine(LastPoint, p1, paint);
                        }

                        SKPaint lastPaint = paint.Clone();
                        // The newest reading is drawn white and older ones gray.
                        if (i + 1 == depthTrack.Count)
                        {
                            lastPaint.Color = SKColors.White;
                        }

                        canvas.DrawLine(p1, p2, lastPaint);

                        LastPoint = p2;
                    }
                }
                canvas.Restore();
            }
            catch (Exception exp)
            {
                new ExceptionHandler(exp);
            }
            canvas.Restore();
        }
        /// <summary>
        /// Fills block B3_3. With no reading it shows a faint 0.0 placeholder. Otherwise it shows
        /// the value as 000.0 (12.34 becomes 012.3) with its units, both coloured by the reading's
        /// TrafficLight.
        /// </summary>
        void DrawData(SKCanvas canvas)
        {
            var optDepth = new WTOptions(WTPosition.B3_3)
            {
                VALUE = "0.0",
                INFO = "DPTH",
                VALUE_COLOUR = SKColors.White.WithAlpha(33)
            };
            if (depth != null)
            {
                SKColor depthColor = Helpers.WidgetHelper.GetBrush(depth.TrafficLight).Color;
                optDepth.VALUE = $"{depth.Meters:000.0}";
                optDepth.UNITS = depth.MetersUnits;
                optDepth.VALUE_COLOUR = depthColor;
                optDepth.UNITS_COLOUR = depthColor;
            }
            helper.DrawBlock(canvas, optDepth, 0, 0);
        }
        /// <summary>
        /// Releases the cached bitmap after the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            
            if (depthBitmap != null)
            {
                depthBitmap.Dispose();
                depthBitmap = null;
            }
        }
    }
}
