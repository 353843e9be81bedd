/*
 * Hill-shades a bathymetry grid and derives shaded colours from it. CalculateIntensity estimates
 * slope and aspect at each node from neighbouring depths and stores a lighting value on the node
 * in place. GetColour later blends a base colour toward a lightened copy by that value. Both read
 * the static Config, so its azimuth, contrast and optional single colour are shared by every
 * caller, and swapping Config changes all results from then on.
 */
using System;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    /// <summary>
    /// Azimuth is in degrees, Contrast is added to each channel by Lighten, and setting MonoColour
    /// makes 3D colouring use one colour with depth-based brightness bands.
    /// </summary>
    public class DEMConfig
    {
        public int Azimuth { get; set; }
        public int Contrast { get; set; }
        public SKColor? MonoColour { get; set; }
    }
    
    public class S102Illuminator
    {
        public static readonly DEMConfig DEFAULT = new DEMConfig {Azimuth = 45, Contrast = 25};
        public static readonly DEMConfig MONO =
            new DEMConfig {Azimuth = 45, Contrast = 30, MonoColour = SKColors.LightSlateGray};

        public static DEMConfig Config { get; set; } = DEFAULT;

        /// <summary>
        /// Brightness for each depth band, shallowest first, picked by index in
        /// S102ReadingsInterpolator.GetColour3D.
        /// </summary>
        public static readonly double[] BRIGHTNESS = {0.1, 0.2, 0.4, 0.6, 0.8, 0.9};
        
        /// <summary>
        /// Process the DEM heightmap data to produce illumination and other attributes
        /// </summary>
        /// <param name="grid"></param>
        public static Data.S102.BathymetryCoverage CalculateIntensity(Data.S102.BathymetryCoverage grid)
        {
            for (var y = 0; y < grid.NY; y++)
            {
                for (var x = 0; x < grid.NX; x++)
                {
                    try
                    {
                        var dz_dx = 0.0;
                        var dz_dy = 0.0;

                        // Border nodes lack a neighbour on one side, so they get a zero gradient
                        // and are shaded like flat ground.
                        if (x > 0 && x < grid.NX - 1 && y > 0 && y < grid.NY - 1)
                        {
                            // The central differences are raw depth changes across two nodes; they
                            // are not divided by the grid spacing.
                            dz_dx = grid.Values[y, x + 1].depth - grid.Values[y, x - 1].depth;
                            dz_dy = grid.Values[y + 1, x].depth - grid.Values[y - 1, x].depth;
                        }
                        else
                        {
                            dz_dx = 0;
                            dz_dy = 0;
                        }

                        double slope = CalculateSlope(dz_dx, dz_dy);
                        var aspect = CalculateAspect(dz_dx, dz_dy);
                        var illuminationIntensity = CalculateIlluminationIntensity(slope, aspect);
                        // The value is stored negated, so stored values lie in -1..0, and flat or
                        // border nodes store -1.
                        grid.Values[y, x].illuminationIntensity = -illuminationIntensity;
                    }
                    catch (Exception e)
                    {
                        // A node that throws is logged and keeps its previous intensity, and the
                        // loop moves on to the next node.
                        Console.WriteLine("Error: " + e.Message);
                    }
                }
            }

            return grid;
        }

        private static double CalculateSlope(double dz_dx, double dz_dy)
        {
            // Computes the slope angle from the gradient magnitude: for example, dz_dx 3 and dz_dy
            // 4 give atan(5), about 1.37 radians.
            return Math.Atan(Math.Sqrt(Math.Pow(dz_dx, 2) + Math.Pow(dz_dy, 2)));
        }

        private static double CalculateAspect(double dz_dx, double dz_dy)
        {
            // Adding 2π and then taking the remainder puts the angle in [0, 2π): for example, -π/2
            // becomes 3π/2.
            return (Math.Atan2(dz_dy, dz_dx) + 2 * Math.PI) % (2 * Math.PI);
        }

        public static double CalculateIlluminationIntensity(double slopeRadians, double aspectRadians)
        {
            var sunAzimuthRad = Config.Azimuth * (Math.PI / 180.0);

            // Unit vector representing the surface normal
            var nx = -Math.Sin(slopeRadians) * Math.Sin(aspectRadians);
            var ny = -Math.Sin(slopeRadians) * Math.Cos(aspectRadians);
            var nz = Math.Cos(slopeRadians);

            // Unit vector representing the light source (sun)
            var lx = Math.Cos(sunAzimuthRad);
            var ly = Math.Sin(sunAzimuthRad);
            var lz = 1.0;

            // Takes the dot product of the normal with the light direction. After the clamps the
            // result lies in 0..1, and flat ground gives 1 because only nz*lz contributes.
            var illuminationIntensity = nx * lx + ny * ly + nz * lz;
            illuminationIntensity = Math.Min(illuminationIntensity, 1);
            illuminationIntensity = Math.Max(illuminationIntensity, -1);
            illuminationIntensity = Math.Max(illuminationIntensity, 0);
            return illuminationIntensity;
        }


        public static SKColor ApplyBrightness(SKColor colour, double brightness)
        {
            // Brightness grows with the square of the channel: Red 100 with 0.5 gives 100 +
            // 100*0.5*100/255 = 119. Values above 255 saturate before the byte cast.
            var r = Clamp((byte)Math.Min(colour.Red + colour.Red * brightness * colour.Red / 255, 255.0), (byte)0, (byte)255);
            var g = Clamp((byte)Math.Min(colour.Green + colour.Green * brightness * colour.Green / 255, 255.0), (byte)0, (byte)255);
            var b = Clamp((byte)Math.Min(colour.Blue + colour.Blue * brightness * colour.Blue / 255, 255.0), (byte)0, (byte)255);
            return new SKColor(r, g, b, colour.Alpha);
        }

        public static SKColor GetColour(SKColor colour, double intensity, double? brightness = null)
        {
            // Brightness is applied before lightening, so Lighten works on the brightened colour.
            if(brightness.HasValue)
                colour = ApplyBrightness(colour, brightness.Value);

            var lightenColor = Lighten(colour, Config.Contrast); // Lighten the base colour by the contrast amount

            // Linear interpolation between the base and lightened colors based on the intensity
            var r = (byte)(colour.Red + intensity * (lightenColor.Red - colour.Red));
            var g = (byte)(colour.Green + intensity * (lightenColor.Green - colour.Green));
            var b = (byte)(colour.Blue + intensity * (lightenColor.Blue - colour.Blue));
            // Alpha does not change, because Lighten keeps the original alpha.
            var a = (byte)(colour.Alpha + intensity * (lightenColor.Alpha - colour.Alpha));

            return new SKColor(r, g, b, a);
        }

        private static SKColor Lighten(SKColor color, int amount)
        {
            // Each channel is capped at 255 before the byte cast, and alpha is kept.
            var r = Math.Min(color.Red + amount, 255);
            var g = Math.Min(color.Green + amount, 255);
            var b = Math.Min(color.Blue + amount, 255);
            return new SKColor((byte)r, (byte)g, (byte)b, color.Alpha);
        }
        
        private static byte Clamp(byte value, byte min, byte max)
        {
            return Math.Max(min, Math.Min(value, max));
        }
    }
}
