/*
 * Draws lines and text onto a shared SkiaSharp bitmap held in Image, then writes that bitmap out
 * as a PNG file. Callers must assign Image before drawing. Each draw call opens its own
 * short-lived canvas on the bitmap and falls back to the default pen, brush or font when none is
 * passed. Drawings therefore build up in the bitmap until SaveImage encodes it.
 */
using SkiaSharp;
using Drasavo.Data.General;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Windows;

using System.IO;
using System.Security.Policy;


namespace Quamero.SkiaUI.Reporting
{
    public class ChartBuilderBase
    {

        public ChartBuilderBase()
        {
            // Size 16 applies to general text, while AxisFont below keeps SKFont's own default
            // size.
            DefaultFont = new SKFont()
            {
                Typeface = SKTypeface.FromFamilyName("Arial",
                       SKFontStyle.Normal),
                Size = 16,
            }; ;
            AxisFont = new SKFont()
            {
                Typeface = SKTypeface.FromFamilyName("Arial",
                       SKFontStyle.Normal),
            };
            // The brush paints text, and the pen strokes lines two pixels wide.
            DefaultBrush = new SKPaint() { IsAntialias = true };
            DefaultPen = new SKPaint() { StrokeWidth = 2, IsStroke = true, IsAntialias = true };

        }

        public SKBitmap Image { get; set; }

        public bool TextIsVertical { get; set; }

        #region Public Members

        public SKBitmap CreateBitmap(int width, int height)
        {
            // Passing isOpaque as false gives the bitmap an alpha channel.
            return new SKBitmap(width, height, false);
        }

        public void DrawLine(SKPoint fromPoint, SKPoint toPoint, SKPaint pen = null)
        {
            pen = pen == null ? this.DefaultPen : pen;

            try
            {
                // A fresh canvas on each call carries no transform between calls, so a rotation
                // left by an earlier DrawText cannot affect this line.
                using (SKCanvas g = new SKCanvas(Image))
                {
                    g.DrawLine(fromPoint, toPoint, pen);
                }
            }
            catch (Exception ex)
            {
                // Drawing errors are handed to ExceptionHandler and not rethrown, so the caller
                // carries on with whatever was already drawn.
                ExceptionHandler eh = new ExceptionHandler(ex);
            }



        }


        public void DrawText(string text, SKPoint point, SKFont font = null, SKPaint brush = null)
        {
            font = font == null ? DefaultFont : font;
            brush = brush == null ? DefaultBrush : brush;

            try
            {
                using (SKCanvas g = new SKCanvas(Image))
                {
                    if (TextIsVertical)
                    {
                        // Save and Restore bracket the rotation so that it applies only to this
                        // text, which then runs downward from point.
                        g.Save();
                        g.RotateDegrees(90, point.X, point.Y);
                        g.DrawText(text, point.X, point.Y, font, brush);
                        g.Restore();
                    }
                    else
                    {
                        g.DrawText(text, point.X, point.Y, font, brush);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }


        }


        public void SaveImage(string fileName)
        {
            // Encodes the whole bitmap as PNG, including everything drawn onto it so far.
            using (var image = Image.Encode(SKEncodedImageFormat.Png, 100))
            {
                // File.Create truncates an existing file, so none of its old trailing bytes
                // remain after the new image.
                using (var stream = File.Create(fileName))
                {
                    image.SaveTo(stream);
                }
            }
        }


        #endregion

        #region Formatting etc
        public System.Drawing.StringFormat DefaultFormat { get; set; }


        public SKFont AxisFont { get; set; }


        public SKFont DefaultFont { get; set; }

        public SKPaint DefaultBrush { get; set; }

        public SKPaint DefaultPen { get; set; }
        #endregion

    }
}
