/*
 * Animates wind as short-lived particles drifting across a precomputed velocity field. Start stops
 * any previous run, gives the grid a zoom-scaled config, interpolates a Field over the canvas and
 * seeds particles. After that, Evolve and Draw alternate each frame. Evolve works out each
 * particle's next position and sorts moving particles into speed buckets; Draw strokes those moves
 * and advances the particles, so drawn positions change only when Draw runs. Particle count, age
 * limit, line width and colour scale read the static Parameters; only the grid receives the
 * zoom-scaled config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices.ComTypes;
using Drasavo.Data.Utils;
using SkiaSharp;
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Weather.Animations.Wind;

namespace Quamero.SkiaUI.Weather.Animations.Wind
{
	public class WindAnimation
	{

		public SKCanvas Canvas { get; set; }

		public CanvasBounds CanvasBounds { get; set; }

		private Config config { get; set; } = Parameters;

		public AnimationData[] GFSData { get; set; }

		public WindAnimationGrid Grid { get; set; }

		public Field Field { get; set; }

		public bool IsRunning { get; set; }

		public List<ConcurrentBag<Particle>> Buckets { get; set; } = new List<ConcurrentBag<Particle>>();

		public ConcurrentBag<Particle> Particles { get; set; } = new ConcurrentBag<Particle>();

		/// <summary>
		/// Defaults. NULL_VECTOR marks points with no wind, and its NaN speed is what Evolve tests
		/// for.
		/// </summary>
		public static Config Parameters { get; set; } = new Config
		{
			VELOCITY_SCALE = 0.005,
			MAX_INTENSITY = 50,
			MAX_PARTICLE_AGE = 20,
			PARTICLE_LINE_WIDTH = 2,
			PARTICLE_MULTIPLIER = 0.004,
			PARTICLE_REDUCTION = 0.2,
			NULL_VECTOR = new[] { double.NaN, double.NaN, double.NaN }
		};

		/// <summary>
		/// Ten colour buckets, all white; the bucket index still follows speed.
		/// </summary>
		public static readonly SKColor[] coloursDefault = Enumerable.Repeat( SKColor.Parse("#FFFFFF"), 10).ToArray();

		public WindAnimation( AnimationData[] data )
		{
			this.GFSData = data;

			this.Grid = new WindAnimationGrid( Parameters, this.GFSData );
		}

			public async System.Threading.Tasks.Task Start( double[][] extent, int? zoomLevel)
		{
			 // The steps run in order on the thread pool. The await returns once seeding is done,
			 // and only then is IsRunning set.
			 await System.Threading.Tasks.Task.Run(() =>
			 {
				 this.Stop();
			 })
			 .ContinueWith(_ =>
			 {
				 config = GetConfig(zoomLevel);
				 Grid.Config = config;
				 
			 })
			 .ContinueWith(_ =>
			 {
				 // Extent holds (longitude, latitude) pairs in degrees, the lower-left corner
				 // first and then the upper-right, converted here to radians.
				 MapBounds mapBounds = new MapBounds()
				 {
					 Left = Helper.Deg2Rad( extent[0][0] ),
					 Right = Helper.Deg2Rad( extent[1][0] ),
					 Top =Helper.Deg2Rad( extent[1][1] ),
					 Bottom = Helper.Deg2Rad( extent[0][1] ),
					 Width = CanvasBounds.Width,
					 Height = CanvasBounds.Height
					};

				 this.Field = Grid.InterpolateField( this.CanvasBounds, mapBounds );
				 
				
			 })
			 .ContinueWith(_ =>
			 {
				 this.Seed();
			 });

			IsRunning = true;
		}

		public void Stop()
		{
			this.Field?.Release();

			IsRunning = false;
		}

		public void Seed()
		{
			// One bucket per colour, so bucket indices line up with coloursDefault in Draw.
			Buckets = coloursDefault.Select( c => new ConcurrentBag<Particle>()).ToList(); 

			Particles = CreateParticles();
		}
		
		public void Evolve()
		{
			foreach ( ConcurrentBag<Particle> bucket in Buckets )
			{
				bucket.Clear();  
			}

			foreach ( Particle particle in Particles )
			{
				// Without a field the whole pass stops, leaving every bucket empty so Draw strokes
				// nothing.
				if ( Field == null)
				{
					return;
				}

				// An aged-out particle is moved to a random spot in the field and restarts at age
				// 0.
				if ( particle.Age > Parameters.MAX_PARTICLE_AGE )
				{
					Field!.Randomize( particle )!.Age = 0;

				}

				double[] vector = this.Field!.GetVector( particle.X, particle.Y );

				double speed = vector[2];

				if ( double.IsNaN( speed ) )
				{
					// No wind here: the age is set to the limit so the increment below pushes it
					// past, and the next pass respawns the particle.
					particle.Age = Parameters.MAX_PARTICLE_AGE;
				}
				else
				{
					double xt = particle.X + vector[0];
					double yt = particle.Y + vector[1];
					// The target is sampled as well, so a move that would leave the field is
					// applied at once but never drawn.
					if ( !double.IsNaN( this.Field.GetVector( xt, yt )[2] ) )
					{
						// Particle isn't exiting the field, record location and put it into the bucket.
						particle!.Xt = xt;
						particle!.Yt = yt;

						Buckets[GetColourIdx( speed )].Add( particle );
					}
					else
					{
						// If the particle is exiting the field, bump it slightly. Kind of a jig.
						particle.X = xt;
						particle.Y = yt;
					}
				}
				particle.Age += 1;
			}
		}

		/// <summary>
		/// Renders one frame as a new canvas-sized image, or returns null if the surface can't be
		/// created, for example at zero size.
		/// </summary>
		public SKImage Draw()
		{
			using var surface = SKSurface.Create( new SKImageInfo( (int)CanvasBounds.Width, (int)CanvasBounds.Height ) );

			if ( surface == null)
			{
				return null;
			}

			var	canvas = surface.Canvas;

			using ( var paint = new SKPaint()
			{
				IsAntialias = true,
				BlendMode = SKBlendMode.SrcOver,
				StrokeWidth= (float)Parameters.PARTICLE_LINE_WIDTH,
				StrokeCap = SKStrokeCap.Round,
				IsStroke = true
			} )
			{
				for ( int i = 0 ; i < Buckets.Count ; i++ )
				{
					ConcurrentBag<Particle> bucket = Buckets[i];

					if ( bucket.Count > 0 )
					{
						using ( var path = new SKPath() )
						{
							paint.Color = coloursDefault[i];
							foreach ( Particle particle in bucket )
							{
								if ( particle != null )
								{
									path.MoveTo( (float)particle.X, (float)particle.Y );
									path.LineTo( (float)particle.Xt, (float)particle.Yt );

									particle.X = particle.Xt;
									particle.Y = particle.Yt;
								}
							}

							canvas.DrawPath( path, paint );
						}
					}
				}
			}

			// The snapshot is taken before the using declaration disposes the surface at the end
			// of the method.
			return surface.Snapshot();
		}

		private ConcurrentBag<Particle> CreateParticles()
		{
			if (this.CanvasBounds == null || this.Field == null)
			{
				return new ConcurrentBag<Particle>();
			}

			ConcurrentBag<Particle> particles = new ConcurrentBag<Particle>();

			// Count scales with canvas area: 1000 x 800 gives round(3200) x 0.2 = 640. The loop
			// runs while i < count, so a fractional count such as 640.4 yields 641 particles.
			double count = (int)Math.Round( this.CanvasBounds.Width * this.CanvasBounds.Height * Parameters.PARTICLE_MULTIPLIER ) * Parameters.PARTICLE_REDUCTION;

			for ( int i = 0 ; i < count ; i++ )
			{
				Particle particle = new Particle()
				{
					X = 0,
					Y = 0,
					Xt = 0,
					Yt = 0,
					Age = (int) Math.Floor( new Random().NextDouble()*Parameters.MAX_PARTICLE_AGE)
				};

				particles.Add( this.Field!.Randomize( particle ) );
			}

			return particles;
		}

		private int GetColourIdx( double value )
		{
			// Speeds are capped at MAX_INTENSITY and spread over ten buckets: speed 25 gives 25/50
			// x 9 = 4.5, bucket 4; 50 or more gives bucket 9.
			return (int)Math.Floor( Math.Min( value, Parameters.MAX_INTENSITY ) / Parameters.MAX_INTENSITY * (coloursDefault.Count() - 1) );
		}

		/// <summary>
		/// Without a zoom the current config is kept. Zooms 4 to 10 copy Parameters and scale
		/// velocity, particle density and age limit by 0.5 raised to a zoom-dependent power: 2 at
		/// zoom 10, rising by one per step down to zoom 7, then 7, 8 and 9. Zoom 10 therefore gives
		/// velocity scale 0.00125 and age limit 5. Any other zoom gets an unscaled copy.
		/// </summary>
		private Config GetConfig( int? zoomLevel)
		{
			if ( !zoomLevel.HasValue )
			{
				return config;
			}

			Config output = new Config()
			{
				VELOCITY_SCALE = Parameters.VELOCITY_SCALE,
				MAX_INTENSITY = Parameters.MAX_INTENSITY,
				MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE,
				PARTICLE_LINE_WIDTH = Parameters.PARTICLE_LINE_WIDTH,
				PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER,
				PARTICLE_REDUCTION = Parameters.PARTICLE_REDUCTION,
				NULL_VECTOR = Parameters.NULL_VECTOR
			};

			double factor = 0.5;

			switch ( zoomLevel )
			{
				case 10:

					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 2 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 2 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 2 );
					break;
				case 9:
					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 3 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 3 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 3 );
					break;
				case 8:
					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 4 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 4 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 4 );
					break;
				case 7:
					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 5 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 5 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 5 );
					break;
				case 6:
					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 7 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 7 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 7 );
					break;
				case 5:
					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 8 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 8 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 8 );
					break;
				case 4:
					output.VELOCITY_SCALE = Parameters.VELOCITY_SCALE * Math.Pow( factor, 9 );
					output.PARTICLE_MULTIPLIER = Parameters.PARTICLE_MULTIPLIER * Math.Pow( factor, 9 );
					output.MAX_PARTICLE_AGE = Parameters.MAX_PARTICLE_AGE * Math.Pow( factor, 9 );

					break;
				default:
					break;

			}
			
			return output;
		}
	}
}
