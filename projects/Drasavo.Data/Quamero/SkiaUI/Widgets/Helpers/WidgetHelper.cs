/*
 * Static drawing helpers for widgets: rasterising an SVG file to an image of a given size,
 * choosing a paint for a TrafficLight state, and rotating a bitmap about its centre.
 */
using System;
using SkiaSharp;
using Svg.Skia;
using Drasavo.IO.NMEA.Instruments;

namespace Quamero.SkiaUI.Widgets.Helpers
{
    public class WidgetHelper
    {
        /// <summary>
        /// The target size is width and height times scale, truncated to int. The picture is scaled
        /// uniformly by the smaller fit ratio, so it keeps its aspect ratio and fits from the
        /// top-left. E.g. 600 at 0.66 gives 396, and a 100 by 50 picture gets ratios 3.96 and 7.92,
        /// so 3.96 is used. The returned snapshot belongs to the caller.
        /// </summary>
        public static SKImage CreateBitmapFromSvg(string filePath, int width, int height, float scale = 1f)
        {
            var svg = new SKSvg();
            svg.Load(filePath);

            width = (int)(width * scale);
            height = (int)(height * scale);
            using (var tempSurface = SKSurface.Create(new SKImageInfo(width, height)))
            {
                var canvas = tempSurface.Canvas;

                canvas.Clear(SKColors.Transparent);

                // determine the scale for the aspect ratio
                var wr = width / svg.Picture.CullRect.Width;
                var hr = height / svg.Picture.CullRect.Height;
                var scaleMin = Math.Min(wr, hr);

                // handle aspect and draw
                canvas.Scale(scaleMin);
                canvas.DrawPicture(svg.Picture);

                return tempSurface.Snapshot();
            }
        }

        /// <summary>
        /// Returns a new paint on each call: Blink gives yellow, Ok gives green, and Warn or any
        /// other state gives orange. The caller owns the paint.
        /// </summary>
        public static SKPaint GetBrush(TrafficLight light)
        {
            SKPaint paint = null;
            switch (light)
            {
                case TrafficLight.Blink:
                    paint = new SKPaint() { Color = SKColors.Yellow };
                    break;
                case TrafficLight.Ok:
                    paint = new SKPaint() { Color = SKColors.Green };
                    break;
                case TrafficLight.Warn:
                    paint = new SKPaint() { Color = SKColors.Orange };
                    break;
                default:
                    paint = new SKPaint() { Color = SKColors.Orange };
                    break;
            }
            return paint;
        }
        /// <summary>
        /// The output keeps the source size, so corners turned outside the frame are cut off.
        /// Translating to the centre, rotating and translating back turns the image about its
        /// centre. Mitchell cubic sampling smooths the result, and the caller disposes the returned
        /// bitmap.
        /// </summary>
        public static SKBitmap RotateImage(SKBitmap source, float angle)
        {
            int width = source.Width;
            int height = source.Height;
            SKBitmap bitmap = new SKBitmap(width,height, false);
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint())
            {
                canvas.Clear(SKColors.Transparent);
                // we will rotate around the center of the bitmap, so we move to the center
                canvas.Translate(width / 2, height / 2);
                canvas.RotateDegrees(angle);
                canvas.Translate(-width / 2, -height / 2);

                var cubic = new SKSamplingOptions(SKCubicResampler.Mitchell);
                using (var image = SKImage.FromBitmap(source))
                {
                    canvas.DrawImage(image, 0, 0, cubic);

                    canvas.ResetMatrix();
                }
            }

            return bitmap;
        }
    }
}
