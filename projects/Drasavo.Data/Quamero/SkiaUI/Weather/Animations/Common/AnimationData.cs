/*
 * Builds the wind and swell animations from web data and holds the data shapes that the grid,
 * field and animation classes share. AnimationData pairs a grid header with its float samples.
 * Create and CreateSwell copy the first two entries of a WeatherAnimationData into two
 * AnimationData objects and hand them to the wind or swell animation. The other classes here are
 * property bags: a grid header, geographic and canvas bounds, a moving particle, and tuning
 * values.
 */
using System.Collections.Generic;
using Quamero.Ends.WebClient.Model;
using Quamero.GFS;
using Quamero.SkiaUI.Weather.Animations.Wind;
using Quamero.SkiaUI.Weather.Animations.SwellAnimation;

namespace Quamero.SkiaUI.Weather.Animations.Common
{
    public class AnimationData
    {
        public IAnimationDataHeader Header { get; set; }
        public List<float> Items { get; set; } = new();

        /// <summary>
        /// Copies the header and samples of the first two Data entries, in order, into new
        /// AnimationData objects and passes both to WindAnimation, so Data needs at least two
        /// entries. The sample arrays are copied into new lists, so the animation owns its own
        /// lists. A null input returns null.
        /// </summary>
        public static WindAnimation Create(WeatherAnimationData wind)
        {
            if (wind is not null)
            {
                var data = new[] {
                        new AnimationData
                        {
                            Header = wind.Data[0].header,
                            Items = new List<float>(wind.Data[0].data),
                        },
                        new AnimationData
                        {
                            Header = wind.Data[1].header,
                            Items = new List<float>(wind.Data[1].data),
                        },
                    };

                return new WindAnimation(data);
            }

            return null;
        }
        /// <summary>
        /// Works like Create for swell: SwellAnimation takes entry 0 as HeightsData and entry 1 as
        /// DirectionsData.
        /// </summary>
        public static SwellAnimation.SwellAnimation CreateSwell(WeatherAnimationData swell)
        {
            if (swell is not null)
            {
                var data = new[] {
                        new AnimationData
                        {
                            Header = swell.Data[0].header,
                            Items = new List<float>(swell.Data[0].data),
                        },
                        new AnimationData
                        {
                            Header = swell.Data[1].header,
                            Items = new List<float>(swell.Data[1].data),
                        },
                    };

                return new SwellAnimation.SwellAnimation(data);
            }

            return null;
        }

    }

    /// <summary>
    /// The swell grid reads Lo1 and La1 as the position of the first cell, Dx and Dy as the cell
    /// spacing, and Nx and Ny as the number of cells per row and the number of rows.
    /// </summary>
    public class DataHeader : IAnimationDataHeader
    {
        public int ParameterCategory { get; set; }
        public int ParameterNumber { get; set; }
        public int ForecastTime { get; set; }

        public string RefTime { get; set; }
        public float Lo1 { get; set; }
        public float La1 { get; set; }
        public float Lo2 { get; set; }
        public float La2 { get; set; }
        public float Dx { get; set; }
        public float Dy { get; set; }
        public int Nx { get; set; }
        public int Ny { get; set; }
    }

    public class Bounds
    {
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>
    /// SwellAnimation.Start fills the edges in radians and Width and Height in canvas pixels, and
    /// Helper's projections read the values that way.
    /// </summary>
    public class MapBounds : Bounds
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class CanvasBounds
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    /// <summary>
    /// X and Y hold the current pixel position, and Xt and Yt hold the target that Evolve queues.
    /// Age counts Evolve steps.
    /// </summary>
    public class Particle
    {
        public double Age { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Xt { get; set; }
        public double Yt { get; set; }
    }

    public class Config
    {
        public double VELOCITY_SCALE { get; set; }
        public double MAX_INTENSITY { get; set; }
        public double MAX_PARTICLE_AGE { get; set; }
        public double PARTICLE_LINE_WIDTH { get; set; }
        public double PARTICLE_MULTIPLIER { get; set; }
        public double PARTICLE_REDUCTION { get; set; }

        /// <summary>
        /// Field returns this for positions off its column table, and the NaN entries mark "no
        /// data".
        /// </summary>
        public double[] NULL_VECTOR { get; set; }
    }
}
