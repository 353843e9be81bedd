/*
 * Static SkiaSharp helpers for instrument displays: a status-colour lookup and two image
 * transforms, each returning a newly created object that the caller owns.
 */
using Drasavo.IO.NMEA.Instruments;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
    public class SkiaInstrumentationUIHelper
    {
        /// <summary>
        /// Unknown maps to yellow, Green to green, and Red and any other value to orange. Every
        /// call allocates a new SKPaint, which the caller must dispose.
        /// </summary>
        public static SKPaint GetBrush(TrafficLight light)
        {
            SKPaint brush = null;
            switch (light)
            {
                case TrafficLight.Unknown:
                    brush =  new SKPaint()
                    {
                        Color = SKColors.Yellow,
                        IsAntialias = true
                    };
                    break;
                case TrafficLight.Green:
                    brush =  new SKPaint()
                    {
                        Color = SKColors.Green,
                        IsAntialias = true
                    };
                    break;
                case TrafficLight.Red:
                    brush =  new SKPaint()
                    {
                        Color = SKColors.Orange,
                        IsAntialias = true
                    };
                    break; 
                default:
                    brush =  new SKPaint()
                    {
                        Color = SKColors.Orange,
                        IsAntialias = true
                    };
                    break;
            }
            return brush;
        }

        /// <summary>
        /// The output keeps the source's width and height, so corners rotated outside are clipped
        /// and uncovered areas stay transparent; e.g. rotating a 100×50 bitmap by 90 degrees leaves
        /// only its central 50×50 portion visible.
        /// </summary>
        public static SKBitmap RotateImage(SKBitmap source, float angle)
        {
            int width = source.Width;
            int height = source.Height;

            SKBitmap rotated = new SKBitmap(width, height);
            using (SKCanvas canvas = new SKCanvas(rotated))
            {
                using (SKPaint paint = new SKPaint())
                {
                    canvas.Clear(SKColors.Transparent);

                    canvas.Translate(width / 2, height / 2); // Translate to the center of the image
                    canvas.RotateDegrees(angle); // Rotate the image
                    canvas.Translate(-width / 2, -height / 2); // Translate back to keep the image in bounds

                    // Mitchell cubic resampling smooths the pixels produced by the rotation.
                    var samplingOptions = new SKSamplingOptions(SKCubicResampler.Mitchell);

                    using (SKImage skimage = SKImage.FromBitmap(source))
                    {
                        canvas.DrawImage(skimage, 0, 0, samplingOptions, null);
                    }

                    canvas.ResetMatrix(); // Reset the matrix to not affect subsequent drawing operations
                }
            }
            return rotated;
        }
        /// <summary>
        /// Stretches the whole image into width×height without keeping the aspect ratio; the
        /// returned snapshot stays valid after the surface is disposed.
        /// </summary>
        public static SKImage ResizeImage(SKImage image, int width, int height)
        {
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            {
                var canvas = surface.Canvas;

                var samplingOptions = new SKSamplingOptions(SKCubicResampler.Mitchell);

                    canvas.DrawImage(image, new SKRect(0, 0, width, height), samplingOptions, null);


               return surface.Snapshot();
            }
        }
    }
}
