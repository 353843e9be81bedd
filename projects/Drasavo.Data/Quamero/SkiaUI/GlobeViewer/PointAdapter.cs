/*
 * Conversion helpers between the double-based Point and GPoint types and the float-based SKPoint
 * and Vector2. Converting to SKPoint or Vector2 casts each coordinate to float, so large projected
 * values lose precision; converting back widens to double without further rounding.
 */
using Drasavo.Data;
using Drasavo.IO.Spatial;
using SkiaSharp;
using System;
using Point = Drasavo.Data.Point;
using Vector2 = System.Numerics.Vector2;

namespace Quamero.SkiaUI.GlobeViewer
{
    public static class PointAdapter
    {
        public static SKPoint Convert(double x, double y)
        {
            return new SKPoint((float)x, (float)y);
        }
        public static SKPoint Convert(float x, float y)
        {
            return new SKPoint(x,y);
        }
        public static SKPoint Convert(Point inPt)
        {
            return new SKPoint((float)inPt.X,(float)inPt.Y);
        }
        public static SKPoint Convert(GPoint inPt)
        {
            return new SKPoint((float)inPt.x, (float)inPt.y);
        }
        /// <summary>
        /// Extension method, so a Vector2 can call v.Convert() directly.
        /// </summary>
        public static SKPoint Convert(this Vector2 inPt)
        {
            return new SKPoint( inPt.X, inPt.Y);
        }
        /// <summary>
        /// Returns a new array of the same length; an empty input gives an empty array.
        /// </summary>
        public static SKPoint[] Convert(Point[]pts)
        {
            var skpts = new SKPoint[pts.Length];
            for(int i=0;i<pts.Length;i++)
            {
                skpts[i] = Convert(pts[i]);
            }
            return skpts;
        }
        public static Vector2 ConvertToVector2(GPoint inPt)
        {
            return new Vector2((float)inPt.x, (float)inPt.y);
        }
        public static Vector2 ConvertToVector2(SKPoint inPt)
        {
            return new Vector2(inPt.X,inPt.Y);
        }
        public static Vector2 ConvertToVector2(Point inPt)
        {
            return new Vector2((float)inPt.X,(float)inPt.Y);
        }
        public static Point ConvertToDataPoint(Vector2 inPt)
        {
            return new Point((double)inPt.X,(double)inPt.Y);
        }
        /// <summary>
        /// Also an extension on Vector2; it differs from ConvertToDataPoint only in the type of the
        /// result.
        /// </summary>
        public static GPoint ConvertToGPoint(this Vector2 inPt)
        {
            return new GPoint((double)inPt.X,(double)inPt.Y);
        }
    }
}
