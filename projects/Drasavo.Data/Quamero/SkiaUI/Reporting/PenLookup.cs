/*
 * Maps a Beaufort force number to its legend label and to a coloured stroke paint for plotting.
 * Forces 0 to 11 run from gray through greens, blues and golds to reds and violets; every paint is
 * a 3-pixel outline.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.Reporting
{
    public class PenLookup
    {
        public string LookUpBeaufortKey(int key)
        {
            return $"Beaufort {key}";
        }

        /// <summary>
        /// Returns null for any key outside 0 to 11, so callers must check before drawing. Each
        /// call creates a new SKPaint that the caller owns.
        /// </summary>
        public SKPaint LookUpBeaufortPen(int key)
        {
            SKPaint pen = null;

            switch (key)
            {
                case 0:
                    pen = CreatePen(SKColors.Gray);
                    break;
                case 1:
                    pen = CreatePen(SKColors.LightGreen);
                    break;
                case 2:
                    pen = CreatePen(SKColors.Green);
                    break;
                case 3:
                    pen = CreatePen(SKColors.SkyBlue);
                    break;
                case 4:
                    pen = CreatePen(SKColors.Blue);
                    break;
                case 5:
                    pen = CreatePen(SKColors.DarkBlue);
                    break;
                case 6:
                    pen = CreatePen(SKColors.Gold);
                    break;
                case 7:
                    pen = CreatePen(SKColors.Orange);
                    break;
                case 8:
                    pen = CreatePen(SKColors.OrangeRed);
                    break;
                case 9:
                    pen = CreatePen(SKColors.Red);
                    break;
                case 10:
                    pen = CreatePen(SKColors.Violet);
                    break;
                case 11:
                    pen = CreatePen(SKColors.DarkViolet);
                    break;
                default:
                    pen = null;
                    break;
            }
            return pen;
        }

        private SKPaint CreatePen(SKColor c)
        {
            int thickness = 3;
            return new SKPaint { Color = c, StrokeWidth = thickness, IsStroke = true };
        }
    }
}
