/*
 * Converts between degrees and radians, wraps values with a floored modulo, and projects between
 * map pixels and longitude/latitude on a Mercator map. Invert and Project work in opposite
 * directions over the same MapBounds, whose edges are in radians and whose Width and Height are in
 * pixels. Distortion calls Project twice with a tiny offset to estimate how a small step in
 * longitude or latitude moves in pixels.
 */
using System;

namespace Quamero.SkiaUI.Weather.Animations.Common
{
    public class Helper
    {
        /// <summary>
        /// The result takes the sign of n, so negative inputs wrap upward: FloorMod(-10, 360) = -10
        /// - 360·Floor(-0.028) = 350.
        /// </summary>
        public static double FloorMod(double a, double n)
        {
            return a - n * Math.Floor(a / n);
        }

        public static double Deg2Rad(double deg)
        {
            return deg / 180.0 * Math.PI;
        }

        public static double Rad2Deg(double ang)
        {
            return ang / (Math.PI / 180.0);
        }
        public static double MercatorY(double lat)
        {
            return Math.Log(Math.Tan(lat / 2.0 + Math.PI / 4.0));
        }

        /// <summary>
        /// Returns [lon, lat] in degrees. worldMapRadius works out to Width divided by the
        /// longitude span in radians, which is pixels per radian. x = 0 gives the Left edge and x =
        /// Width gives the Right edge.
        /// </summary>
        public static double[] Invert(double x, double y, MapBounds mapBounds)
        {
            var mapLonDelta = mapBounds.Right - mapBounds.Left;
            var worldMapRadius = mapBounds.Width / Rad2Deg(mapLonDelta) * 360.0 / (2.0 * Math.PI);
            var mapOffsetY = (worldMapRadius / 2.0 * Math.Log((1.0 + Math.Sin(mapBounds.Bottom)) / (1.0 - Math.Sin(mapBounds.Bottom))));
            var equatorYOffset = (mapBounds.Height + mapOffsetY - y) / worldMapRadius;

            var lat = (180.0 / Math.PI * (2.0 * Math.Atan(Math.Exp(equatorYOffset)) - Math.PI / 2.0));
            var lon = Rad2Deg(mapBounds.Left) + x / mapBounds.Width * Rad2Deg(mapLonDelta);

            return new[] { lon, lat };
        }

        public static double[] Project(double lat, double lon, MapBounds mapBounds)
        {
	        var mapBottom = MercatorY(mapBounds.Bottom);
	        var mapTop    = MercatorY(mapBounds.Top);
	        var xRatio = mapBounds.Width  / (mapBounds.Right - mapBounds.Left);
	        var yRatio = mapBounds.Height / (mapTop - mapBottom);

	        var x = (Deg2Rad(lon) - mapBounds.Left) * xRatio;
	        var y = (mapTop - MercatorY(Deg2Rad(lat))) * yRatio;

            return new[] { x, y };
        }

        /// <summary>
        /// The probe step points toward zero: it is positive when X or Y is negative and negative
        /// otherwise. The result is [dx/dλ, dy/dλ, dx/dφ, dy/dφ], and the longitude terms are
        /// divided by k.
        /// </summary>
        public static double[] Distortion(double X, double Y, double x, double y, MapBounds mapBounds)
        {
	        var HAS = Math.Pow(10, -5.2);
	        var pi = 2.0 * Math.PI;
	        var λ = X < 0 ? HAS : -HAS;
	        var φ = Y < 0 ? HAS : -HAS;
	        var pλ = Project(Y, X + λ, mapBounds);
	        var pφ = Project(Y + φ, X, mapBounds);

            // convert lat from degrees to radians
	        var k = Math.Cos(Y / 360 * pi);

	        var u = (pλ[0] - x) / λ / k;
	        var v = (pλ[1] - y) / λ / k;
	        var ù = (pφ[0] - x) / φ;
	        var ṽ = (pφ[1] - y) / φ;
	        
	        return new [] {u, v, ù, ṽ};
        }
    }
}
