/*
 * Interpolates bilinearly between four wind grid cells, and distorts a vector into pixel space in
 * the same way SwellHelper does.
 */
using System;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.SkiaUI.Weather.Animations.Wind
{
    public class WindHelper
    {
        
        /// <summary>
        /// The weights are (1-x)(1-y), x(1-y), (1-x)y and xy, so x = 0.25, y = 0 gives 0.75·g00 +
        /// 0.25·g10. The third entry is derived from the length of the interpolated vector.
        /// </summary>
        public static double[] BilinearInterpolateVector(double x, double y, double[] g00,
            double[] g10, double[] g01, double[] g11)
        {
            var omX = 1.0 - x;
            var omY = 1.0 - y;

            var omXomY = omX * omY;
            var xomY = x * omY;
            var omXy = omX * y;
            var xy = x * y;

            var lx = g00[0] * omXomY + g10[0] * xomY + g01[0] * omXy + g11[0] * xy;
            var ly = g00[1] * omXomY + g10[1] * xomY + g01[1] * omXy + g11[1] * xy;

            return new double[] { lx, ly, Math.Sqrt(lx * lx + ly * ly) * 1.94384449 /* m/s to knots */ };
        }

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
