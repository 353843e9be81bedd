using SkiaSharp;

namespace Quamero.SkiaUI.S101ENCProvider
{
    /// <summary>
    /// Extension forms of S101SkiaExtension.GetPaint and SkiaHelperExtensions.GetAlpha, as the
    /// S-102 display calls them ("DEPVS".GetPaint(), 25.GetAlpha()).
    /// </summary>
    public static class S101ColourExtensions
    {
        public static SKPaint GetPaint(this string token)
        {
            return S101SkiaExtension.GetPaint(token);
        }

        public static byte GetAlpha(this int transparency)
        {
            return SkiaHelperExtensions.GetAlpha(transparency);
        }
    }
}
