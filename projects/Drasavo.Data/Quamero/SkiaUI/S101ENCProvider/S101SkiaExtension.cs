/*
 * Holds static hooks that turn a colour token into a paint and supply text rendering to shared
 * drawing code.
 */
using SkiaSharp;
namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101SkiaExtension
    {
        public static GetColourFromToken OnGetColourFromToken { get; set; }
        public static Quamero.SkiaUI.GlobeViewer.ITextRendering TextRendering { get; set; }
        public static SKPaint GetPaint(string token)
        {
            if (OnGetColourFromToken != null)
            {
                return new SKPaint { Color = OnGetColourFromToken(token) };
            }
            // Callers get null, not a default paint, until a colour callback is assigned.
            return null;
        }        
    }
}
