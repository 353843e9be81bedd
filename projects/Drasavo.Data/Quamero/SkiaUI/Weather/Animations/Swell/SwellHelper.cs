/*
 * Scales a swell vector by scale, then maps it into pixel space through the local projection
 * matrix from Helper.Distortion. The values array is overwritten in place and returned, and
 * entries past index 1 are kept.
 */
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.SkiaUI.Weather.Animations.Swell
{
    public class SwellHelper
    {
        
        public static double[] Distort(double X, double Y,
            double x, double y,
            double scale, double[] values,
            MapBounds mapBounds)
        {
            var u = values[0] * scale;
            var v = values[1] * scale;
            var d = Helper.Distortion(X, Y, x, y, mapBounds);
         
            values[0] = d[0] * u + d[2] * v;
            values[1] = d[1] * u + d[3] * v;

            return values;
        }
    }
}
