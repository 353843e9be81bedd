/*
 * Describes one clickable segment of the vessel control ring and paints it: the path is filled
 * yellow-green for heading or yellow for thrust, brighter when selected, then its value is written
 * with a degree or percent sign at the centre of the path's tight bounds.
 */
using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;


namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
	public class ControlSegment
	{
		public VesselControlAdorner.ControlSegmentType SegmentType {get; set;}

		public int Value { get; set; }
		public SKPath Geometry { get; set; }
		public bool IsSelected { get; set; }

		/// <summary>
		/// Centre of the path's tight bounds, so Geometry must be set before this is read.
		/// </summary>
		public SKPoint Midpoint
		{
			get
			{
				return new SKPoint()
				{
					X =this.Geometry.TightBounds.MidX,
					Y = this.Geometry.TightBounds.MidY
				};
			}
		}

		public void Render( SKCanvas sKCanvas )
		{
			if (this.Geometry == null)
			{
				return;
			}

			byte alpha = this.IsSelected ? (byte)200 : (byte)100;

			using ( var paint	= new SKPaint() { Style = SKPaintStyle.Fill } )
			{
				paint.Color =	this.SegmentType == VesselControlAdorner.ControlSegmentType.Heading ?SKColors.YellowGreen.WithAlpha( alpha ) : SKColors.Yellow.WithAlpha( alpha );

				// Geometry is disposed once drawn, so a segment renders only once; the adorner
				// rebuilds its segments before each render.
				using (this.Geometry)
				{
					sKCanvas.DrawPath( this.Geometry, paint );

					using ( var text = AdornerHelper.GetFormattedText( this.Value.ToString() + ( this.SegmentType == VesselControlAdorner.ControlSegmentType.Heading ? "°" : "%" ), 20, "Arial" ) )
					using ( var paintText = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Fill } )
					{
						sKCanvas.DrawText( text, this.Midpoint.X, this.Midpoint.Y, paintText );
					}
				}
			}
		}
	}
}
