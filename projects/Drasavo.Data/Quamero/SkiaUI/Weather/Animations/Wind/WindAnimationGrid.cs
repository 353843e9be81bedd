/*
 * Holds wind u and v samples as a latitude-by-longitude grid and resamples it onto the canvas. The
 * constructor picks the u and v records from the input, copies their values and builds Grid rows
 * using the u record's header. Interpolate bilinearly blends the four grid points around a
 * position. InterpolateField samples every second canvas pixel through Interpolate, appends the
 * results to Columns and hands them to a Field, whose ResetColumns event clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.SkiaUI.Weather.Animations.Wind
{
	public class WindAnimationGrid
	{

		public List<float> UData { get; set; } = new List<float>();

		public List<float> VData { get; set; } = new List<float>();

		public List<List<List<double>>> Grid { get; set; } = new List<List<List<double>>>();

		public Config Config { get; set; }

		public List<List<List<double>>> Columns { get; set; } = new List<List<List<double>>>();

		public IAnimationDataHeader HeaderData { get; set; }

		public AnimationData Data { get; set; }

		public WindAnimationGrid(Config config, AnimationData[] data )
		{
			Config = config;

			(AnimationData uData, AnimationData vData)? tuple = GetDataComponents( data );

			if ( tuple == null) return;

			(AnimationData uData, AnimationData vData) = ((AnimationData uData, AnimationData vData))tuple;

			UData = uData.Items;
			VData = vData.Items;
			HeaderData = uData.Header;

			BuildGrid();
		}

		/// <summary>
		/// Records keyed "2,2" become u and "2,3" become v, with the last match winning. If either
		/// is missing it logs an error and returns null; the constructor then leaves the grid
		/// empty, so Interpolate returns null everywhere.
		/// </summary>
		private static (AnimationData uData, AnimationData vData)? GetDataComponents(AnimationData[] data)
		{
			AnimationData uData = null, vData= null;

			foreach (AnimationData animationData  in data)
			{

				switch ( $"{animationData.Header.ParameterCategory},{animationData.Header.ParameterNumber}" )
				{
					case "2,2":
						uData = animationData;
						break;
					case "2,3":
						vData = animationData;
						break;
				}

			}

			if ( uData == null || vData == null)
			{
				Console.Error.WriteLine("Invalid data, u or v component is missing.");
				return null;
			}

			return (uData, vData); ;
		}

		/// <summary>
		/// Values are read row-major, nx per row for ny rows. Because p advances even past the end
		/// of the data, rows with too little data are truncated and empty ones are skipped.
		/// </summary>
		private void BuildGrid()
		{
			if ( HeaderData == null) return;

			float scanMode = HeaderData.Dx;
			int nx = HeaderData.Nx;
			int ny = HeaderData.Ny;

			// for row
			var p = 0;
			// Calculate columns from lo1 to lo2 (left to right)
			bool periodic = Math.Floor( nx * scanMode ) >= 360;

			for ( int j = 0 ; j < ny ; j++ )
			{
				
				var row = new List<List<double>>();

				for ( int i = 0 ; i < nx ; i++ )
				{
					if ( p < UData.Count && p < VData.Count )
					{
						row.Add( GetData( p ) );
					}

					p++;
				}

				if ( row.Count > 0 )
				{
					if ( periodic )
					{
						row.Add(row[0]);
					}

					Grid.Add( row );
				}
			}
		}

		private List<double> GetData( int idx )
		{
			return new List<double> { UData[idx], VData[idx] };
		}

		/// <summary>
		/// With Lo1 0, La1 90 and Dx = Dy = 1, x -10.5 and y 45.25 give i 349.5 and j 44.75. That
		/// blends rows 44 and 45 and columns 349 and 350 with weights 0.5 and 0.75. It returns null
		/// outside the grid or when the next column doesn't exist.
		/// </summary>
		public double[] Interpolate( double x, double y )
		{
			if ( HeaderData == null)
			{
				return null;
			}

			float lo1 = HeaderData.Lo1;
			float la1 = HeaderData.La1;
			float dx = HeaderData.Dx;
			float dy = HeaderData.Dy;

			// Calculate the grid point coordinates of the four points surrounding the overlay.
			double i = Helper.FloorMod( x - lo1, 360 ) / dx;  // calculate longitude index in wrapped range [0, 360)
			double j = (la1 - y) / dy;                          // calculate latitude index in direction +90 to -90

			int fi = (int) Math.Floor( i );
			int cj = (int) Math.Floor( j );
			int ci = fi + 1;
			int fj = cj + 1;

			if ( cj < 0 || fj < 0 || fi < 0 || ci < 0 || fj >= Grid.Count )
			{
				return null;
			}

			// Interpolate the four points
			List<List<double>> row = Grid[cj];

			if ( row != null && ci < row.Count )
			{
				List<double> g00 = row[fi];
				List<double> g10 = row[ci];
				row = Grid[fj];

				if ( g00 != null && g10 != null && row != null && ci < row.Count )
				{
					List<double> g01 = row[fi];
					List<double> g11 = row[ci];

					if ( g01 != null && g11 != null )
						return WindHelper.BilinearInterpolateVector(i - fi, j - cj, g00.ToArray(), g10.ToArray(), g01.ToArray(), g11.ToArray());
				}
			}

			return null;
		}

		public Field InterpolateField(CanvasBounds canvasBounds, MapBounds mapBounds)
		{

			// Columns is appended to, not replaced; earlier columns stay until ResetColumns runs.
			for ( double x = canvasBounds.X ; x <	canvasBounds.Width ; x += 2 )
			{
				InterpolateColumn( x, canvasBounds, mapBounds );
			}

			Field field = new Field( Columns, Config, canvasBounds );

			field.ResetColumns += this.ResetColumns;

			return field;
		}

		private void InterpolateColumn( double x, CanvasBounds canvasBounds, MapBounds mapBounds)
		{

			List<List<double>> column = new List<List<double>>();

			// Pixels whose projected position falls outside the grid get NULL_VECTOR entries, so
			// the column keeps one entry per pixel y.
			for ( double y = canvasBounds.Y ; y <= canvasBounds.YMax ; y += 2 )
			{
				List<double> res = Config.NULL_VECTOR.ToList();
				double[] coordinates = Helper.Invert( x, y, mapBounds );

				if ( coordinates != null  )
				{
					double lambda = coordinates[0];
					double phi = coordinates[1];

					if ( !double.IsInfinity( lambda ) )
					{
						double[] velocity = this.Interpolate( lambda, phi );

						if ( velocity != null )
						{
							velocity = WindHelper.Distort( lambda, phi,x, y, Config.VELOCITY_SCALE, velocity, mapBounds );

							res = velocity.ToList();
						}
					}
				}

				// Twice, to make odd and even.
				column.Add( res );
				column.Add( res );
			}

			// Each sampled column is also added twice, so Columns has one entry per pixel x
			// counted from canvasBounds.X.
			Columns.Add( column );
			Columns.Add( column );
		}

		/// <summary>
		/// Clears the list that was passed to the Field, then starts a fresh one for the next
		/// InterpolateField.
		/// </summary>
		public void ResetColumns( object sender, EventArgs e )
		{
			Columns.Clear();
			this.Columns = new List<List<List<double>>>();
		}

	}
}
