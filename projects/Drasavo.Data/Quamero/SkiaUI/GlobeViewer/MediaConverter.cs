/*
 * Static helpers that translate between the program's geometry and colour types and SkiaSharp's:
 * point scaling by shared view factors, conversion from a Numerics matrix to a Skia matrix, hex
 * colour parsing, percent-based alpha and rectangle conversion. The view factors are public static
 * fields, so a change affects every later caller in the process.
 */
using Drasavo.Data;
using SkiaSharp;
using System;
using System.Numerics;

namespace Quamero.SkiaUI.GlobeViewer
{
    public static class MediaConverter
    {
        /// <summary>
        /// With the default 1.5 on both axes, ApplyViewFactor turns (10, 20) into (15, 30).
        /// </summary>
        public static float ViewFactorHeight = 1.5f;
        public static float ViewFactorWidth = 1.5f;
        public static float PenWidthScaleFactor = 1f;
        public static SKPoint ApplyViewFactor(SKPoint pointCurrent)
        {
            pointCurrent.X *= ViewFactorWidth;
            pointCurrent.Y *= ViewFactorHeight;
            return pointCurrent;
        }
        public static Vector2 ApplyViewFactor(Vector2 pointCurrent)
        {
            pointCurrent.X *= ViewFactorWidth;
            pointCurrent.Y *= ViewFactorHeight;
            return pointCurrent;
        }
        /// <summary>
        /// Maps System.Numerics row-vector fields onto SkiaSharp names: M21 goes to SkewX and M12
        /// to SkewY, while M31/M32 become the translation. Persp2 is set to 1 so the result stays
        /// an affine matrix.
        /// </summary>
        public static SKMatrix Matrix(System.Numerics.Matrix3x2 matrix3X2)
        {
            // Skia maps x' = ScaleX*x + SkewX*y + TransX, which matches the Numerics row-vector
            // form x' = M11*x + M21*y + M31, hence M21 feeding SkewX.
            float a, b, c, d, tx, ty;
            a = matrix3X2.M11;
            c = matrix3X2.M21;
            b = matrix3X2.M12;
            d = matrix3X2.M22;
            tx = matrix3X2.M31;
            ty = matrix3X2.M32;
            return new SKMatrix
            {

                ScaleX = a,
                SkewX = c,
                SkewY = b,
                ScaleY = d,
                TransX = tx,
                TransY = ty,
                Persp2 = 1
            };
        }
        public static SKColor ColourFromRGB(string colourString)
        {
            // TrimStart strips every leading '#'; a null string throws here.
            colourString = colourString.TrimStart('#');

            // Six digits are read as RRGGBB with full opacity, e.g. "#FF8000" gives red 255, green
            // 128, blue 0; eight digits are read as AARRGGBB. Any other length returns the default
            // SKColor, and non-hex digits make Convert.ToByte throw.
            if (colourString.Length == 6)
            {
                byte red = Convert.ToByte(colourString.Substring(0, 2), 16);
                byte green = Convert.ToByte(colourString.Substring(2, 2), 16);
                byte blue = Convert.ToByte(colourString.Substring(4, 2), 16);
                byte alpha = 255;

                return new SKColor(red, green, blue, alpha);
            }
            else if (colourString.Length == 8)
            {
                byte alpha = Convert.ToByte(colourString.Substring(0, 2), 16);
                byte red = Convert.ToByte(colourString.Substring(2, 2), 16);
                byte green = Convert.ToByte(colourString.Substring(4, 2), 16);
                byte blue = Convert.ToByte(colourString.Substring(6, 2), 16);

                return new SKColor(red, green, blue, alpha);
            }

            return new SKColor();
        }

        public static SKColor AddAlphaTo(SKColor color, int opacity)
        {
            // Opacity is a percentage with integer division, so 50 gives 255*50/100 = 127.
            return color.WithAlpha((byte)((255 * opacity) / 100));
        }
        public static Drasavo.Data.Rect SKRectToRect(SKRect source)
        {
            return new Drasavo.Data.Rect(source.Left, source.Top, source.Width, source.Height);
        }
        public static SKRect RectToSKRect(Drasavo.Data.Rect _rect)
        {
            return SKRect.Create((float)_rect.Left, (float)_rect.Top, (float)_rect.Width, (float)_rect.Height);
        }
    }
}
