/*
 * Runs a swell particle animation over the canvas. The constructor takes heights from data[0] and
 * directions from data[1] and builds the grid. Start stops any previous run, picks a config for
 * the zoom level, samples the grid into a Field for the current extent, and seeds the particles.
 * Evolve must run before Draw: Evolve moves particles through the field and queues the drawable
 * ones in Bucket, and Draw strokes those segments and only then advances the particles.
 * CanvasBounds must be set before Start, because the map bounds and the particle count read it.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using System.Threading.Tasks;
using Quamero.SkiaUI.Weather.Animations.Common;
using System.Timers;
using Quamero.SkiaUI.Weather.Animations.Wind;

namespace Quamero.SkiaUI.Weather.Animations.SwellAnimation
{
    public class SwellAnimation
    {
        /// <summary>
        /// Holds the particles whose next step lands on data. Each Evolve refills it and Draw
        /// consumes it.
        /// </summary>
        public List<Particle> Bucket { get; set; } = new List<Particle>();
        public List<Particle> Particles { get; set; } = new List<Particle>();
        public SKCanvas Canvas { get; set; }
        public CanvasBounds CanvasBounds { get; set; }
        public AnimationData HeightsData { get; set; }
        public AnimationData DirectionsData { get; set; }
        public SwellAnimationGrid Grid { get; set; }
        public Field Field { get; set; }
        public bool IsRunning { get; set; }

        /// <summary>
        /// Starts as the static Parameters instance, and GetConfig replaces it with a copy when a
        /// zoom level is given. Evolve, Draw and CreateParticles read Parameters directly, so the
        /// zoom values reach only what the grid and field read through their Config.
        /// </summary>
        Config config { get; set; } = Parameters;

        public static readonly SKColor colourDefault = SKColor.Parse("#FFFFFF");

        public SwellAnimation(
            AnimationData[] data)
        {
            HeightsData = data[0];
            DirectionsData = data[1];
            Grid = new SwellAnimationGrid(Parameters, HeightsData, DirectionsData);
        }

        /// <summary>
        /// extent[0] is the lower-left [lon, lat] and extent[1] the upper-right, both in degrees,
        /// and they are stored as radians. Each ContinueWith step runs after the previous one
        /// completes, whatever its outcome. IsRunning becomes true only after Seed has run.
        /// </summary>
        public async Task Start(double[][] extent, int? zoomLevel)
        {
            await Task.Run(() => Stop())
                .ContinueWith(_ =>
                    {
                        config = GetConfig(zoomLevel);
                        Grid.Config = config;
                    }
                )
                .ContinueWith(_ =>
                    {
                        MapBounds mapBounds = new()
                        {
                            Left = Helper.Deg2Rad(extent[0][0]),
                            Right = Helper.Deg2Rad(extent[1][0]),
                            Top = Helper.Deg2Rad(extent[1][1]),
                            Bottom = Helper.Deg2Rad(extent[0][1]),
                            Width = CanvasBounds.Width,
                            Height = CanvasBounds.Height
                        };

                        Field = Grid.ProcessField(CanvasBounds, mapBounds);
                    }
                )
                .ContinueWith(_ => Seed());

            IsRunning = true;
        }

        /// <summary>
        /// Releasing the field makes the grid clear the shared columns. Until Start builds a new
        /// field, any particle that keeps evolving reads NULL_VECTOR.
        /// </summary>
        public void Stop()
        {
            Field?.Release();
            IsRunning = false;
        }

        public void Seed() => Particles = CreateParticles();

        public void Evolve()
        {
            Bucket.Clear();

            foreach (var particle in Particles)
            {
                // Bucket has already been cleared at this point, so a missing field produces a
                // frame with nothing to draw.
                if (Field == null) return;

                // Randomize moves this same particle object to a new random point and returns it,
                // so newV is the particle and resetting its age applies here.
                if (particle.Age > Parameters.MAX_PARTICLE_AGE)
                {
                    var newV = Field.Randomize(particle);
                    newV.Age = 0;
                }

                var vector = Field.GetVector(particle.X, particle.Y);
                var m = vector[2];
                var wind = vector[3];

                // Setting the age to the maximum, followed by the += 1 below, pushes it past
                // MAX_PARTICLE_AGE, so the next Evolve respawns it. With the default of 20, the
                // age ends at 21.
                if (double.IsNaN(vector[0]) || m == -9999 || wind == -9999)
                {
                    particle.Age = Parameters.MAX_PARTICLE_AGE;
                }
                else
                {
                    var xt = particle.X + vector[0];
                    var yt = particle.Y + vector[1];

                    // Only moves whose target has data are queued for drawing, and their position
                    // advances later in Draw. A move onto a no-data cell jumps there without a
                    // trail, and the next Evolve finds NaN there and expires the particle.
                    var valueFromField = Field.GetVector(xt, yt);

                    if (!double.IsNaN(valueFromField[0]))
                    {
                        particle.Xt = xt;
                        particle.Yt = yt;
                        Bucket.Add(particle);
                    }
                    else
                    {
                        particle.X = xt;
                        particle.Y = yt;
                    }
                }
                particle.Age += 1;
            }
        }

        /// <summary>
        /// All queued segments go into one path drawn with one white paint. The surface is disposed
        /// on return and the caller gets a snapshot image. Draw is what updates X and Y, so
        /// skipping it leaves queued particles where they were.
        /// </summary>
        public SKImage Draw()
        {
            using var bmp = SKSurface.Create(new SKImageInfo((int)CanvasBounds.Width, (int)CanvasBounds.Height));
            var canvas = bmp.Canvas;

            if (Bucket.Count > 0)
            {
                using (var path = new SKPath())
                using (var pbr = new SKPaint
                {
                    IsAntialias = true,
                    BlendMode = SKBlendMode.SrcOver,
                    StrokeWidth = (float)Parameters.PARTICLE_LINE_WIDTH,
                    IsStroke = true,
                })
                {
                    pbr.Color = colourDefault;

                    foreach (var point in Bucket)
                    {
                        path.MoveTo((float)point.X, (float)point.Y);
                        path.LineTo((float)point.Xt, (float)point.Yt);
                        point.X = point.Xt;
                        point.Y = point.Yt;
                    }

                    canvas.DrawPath(path, pbr);
                }
            }

            return bmp.Snapshot();
        }

        private List<Particle> CreateParticles()
        {
            if (CanvasBounds == null || Field == null) return new List<Particle>();

            List<Particle> result = new();

            // The particle count is round(Width·Height·multiplier)·reduction. For example, an 800
            // by 600 canvas gives round(480000/200) = 2400, times 0.2 = 480 particles. Starting
            // ages are spread over [0, MAX_PARTICLE_AGE), which staggers the respawns.
            var particlesLength = (int)Math.Round(CanvasBounds.Width * CanvasBounds.Height * Parameters.PARTICLE_MULTIPLIER) * Parameters.PARTICLE_REDUCTION;

            for (var i = 0; i < particlesLength; i++)
            {
                Particle particle = new()
                {
                    X = 0,
                    Y = 0,
                    Xt = 0,
                    Yt = 0,
                    Age = (int)Math.Floor(new Random().NextDouble() * Parameters.MAX_PARTICLE_AGE),
                };

                result.Add(Field.Randomize(particle));
            }

            return result;
        }
        /// <summary>
        /// Because this is static, every SwellAnimation and every grid built in a constructor
        /// shares it, and writing to it changes all of them.
        /// </summary>
        public static Config Parameters { get; set; } = new()        // default config used for calculations
        {
            VELOCITY_SCALE = 0.002,
            MAX_INTENSITY = 20,
            MAX_PARTICLE_AGE = 20,

            PARTICLE_LINE_WIDTH = 6,
            PARTICLE_MULTIPLIER = 1.0 / 200,
            PARTICLE_REDUCTION = 0.2,


             // for null value checks in the Field
             NULL_VECTOR = new double[] { double.NaN, double.NaN, double.NaN, double.NaN }  // [x, y, direction, height]
        };

        /// <summary>
        /// A null zoom returns the current config unchanged. Otherwise the copy scales the
        /// velocity, the particle multiplier and the maximum age by 0.5 raised to a power that
        /// depends on the zoom. For example, zoom 10 multiplies by 0.25, which gives a
        /// VELOCITY_SCALE of 0.0005 and a MAX_PARTICLE_AGE of 5. Zoom 6 uses power 7, and zooms
        /// outside 4 to 10 get an unscaled copy. The copy's NULL_VECTOR is the same array as the
        /// one in Parameters.
        /// </summary>
        private Config GetConfig(int? zoomLevel)
        {
            if (zoomLevel == null) { return config; }

            Config data = new()               // must not modify the static Parameter object
            {
                VELOCITY_SCALE = Parameters.VELOCITY_SCALE,
                MAX_INTENSITY = Parameters.MAX_INTENSITY,
                MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE,
                PARTICLE_LINE_WIDTH = Parameters.PARTICLE_LINE_WIDTH,
                PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER,
                PARTICLE_REDUCTION = Parameters.PARTICLE_REDUCTION,
                NULL_VECTOR = Parameters.NULL_VECTOR
            };

            var velocity = 0.5;         // used to slow it down

            if (zoomLevel != null)
            {
                switch (zoomLevel.Value)
                {
                    case 10:
                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 2);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 2);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 2);
                        break;
                    case 9:
                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 3);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 3);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 3);

                        break;
                    case 8:
                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 4);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 4);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 4);

                        break;
                    case 7:
                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 5);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 5);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 5);
                        break;

                    case 6:

                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 7);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 7);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 7);
                        break;


                    case 5:
                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 8);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 8);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 8);
                        break;

                    case 4:     
                        data.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow(velocity, 9);
                        data.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow(velocity, 9);
                        data.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow(velocity, 9);

                        break;
                }
            }
            return data;
        }
    }
}
