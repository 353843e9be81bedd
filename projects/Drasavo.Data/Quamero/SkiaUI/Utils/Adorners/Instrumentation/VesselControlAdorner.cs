/*
 * Draws two rings of clickable segments around the vessel's last GPS fix and turns clicks into
 * heading, thrust or start-position callbacks. DoClick only stores the point and raises Clicked.
 * Render rebuilds every segment from the current fix and lets a pending SetStartPosition take the
 * click first. It then hit-tests and paints each heading and thrust segment. Whichever handler
 * consumes the click lowers Clicked, so one click fires at most one callback; a click that hits
 * nothing stays raised and is tested again on later renders.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{

	public class VesselControlAdorner : AdornerBase
	{
		public enum ControlSegmentType { Heading, Thrust };

		private SKPoint clickPoint;

		private GlobePresenter presenter;

		public Func<double, double> SetHeading { get; set; }

		public Func<double, double> SetThrust { get; set; }

		public OnSetPostion SetStartPosition { get; set; }

		public VesselControlAdorner( GlobePresenter presenter ) : base ( presenter as IGISView )
		{
			this.GlobePresenter = presenter;
			this.ThemeChanged();
			this.InitialiseSegments();
		}

		private List<ControlSegment> HeadingControlSegments = new List<ControlSegment>();
		private List<ControlSegment> ThrustControlSegments = new List<ControlSegment>();

		private ControlSegment SelectedHeadingControlSegment { get; set; }

		private ControlSegment SelectedThrustControlSegment { get; set; }

		public GlobePresenter GlobePresenter { get; private set; }

		/// <summary>
		/// Starts raised; DoClick is the only place that raises it again.
		/// </summary>
		public bool Clicked = true;

		public void DoClick( SKPoint sKPoint )
		{
			if ( IsEnabled )
			{
				this.clickPoint = sKPoint;
				this.Clicked = true;
			}
		}

		/// <summary>
		/// Scales the click by the view factors, converts it to a geographic position and fires the
		/// callback. It then clears both the callback and the click, so the request is served once.
		/// </summary>
		private void TrySetStartPosition()
		{
			if ( !this.Clicked || this.SetStartPosition == null)
			{
				return;
			}

			SKPoint pixelPoint = new SKPoint();

			pixelPoint.X = clickPoint.X * MediaConverter.ViewFactorWidth;
			pixelPoint.Y = clickPoint.Y * MediaConverter.ViewFactorHeight;

			GeogPosition geogPosition = new GeogPosition ( GISView.GetGeographicPoint( pixelPoint.X, pixelPoint.Y ) );

			this.SetStartPosition( geogPosition );
			this.SetStartPosition = null;
			this.Clicked = false;
		}

		/// <summary>
		/// Segments without geometry never match; a hit fires the callback for this segment's type
		/// and consumes the click.
		/// </summary>
		private bool TryHandleClick( ControlSegment controlSegment )
		{
			if ( !this.Clicked ||  controlSegment.Geometry == null)
			{
				return false;
			}

			var result = controlSegment.Geometry.Contains( clickPoint.X, clickPoint.Y );

			if ( result )
			{
				if ( controlSegment.SegmentType == ControlSegmentType.Heading && SetHeading != null )
				{
					SetHeading( controlSegment.Value );
				}
				else if ( controlSegment.SegmentType == ControlSegmentType.Thrust && SetThrust != null )
				{
					SetThrust( controlSegment.Value );
				}

				this.Clicked = false;
			}

			return result;
		}

		public InstrumentPanel InstrumentPanel { get => InstrumentPanel.TheInstrumentPanel; }

		public override void Render( SKCanvas sKCanvas )
		{
			if (!this.IsEnabled || this.InstrumentPanel?.GPSReceiver == null )
			{
				return;
			}

			// Rebuilt every frame because segments follow the fix and each segment's Render
			// disposes its path.
			this.InitialiseSegments();

			this.TrySetStartPosition();

			foreach ( ControlSegment controlSegment in this.HeadingControlSegments )
			{
				this.TryHandleClick( controlSegment );

				controlSegment.Render( sKCanvas );
			}

			foreach ( ControlSegment controlSegment in this.ThrustControlSegments )
			{
				this.TryHandleClick( controlSegment );

				controlSegment.Render( sKCanvas );
			}
		}

		public void ThemeChanged()
		{

		}

		/// <summary>
		/// Skia arc angles start at 3 o'clock and run clockwise, so heading is the arc centre plus
		/// 90. The first arc, -75 to -45, has centre -60 and value 30; the twelfth starts at 255,
		/// gives 360 and folds to 0, leaving values 0 to 330 in steps of 30.
		/// </summary>
		private void InitialiseSegments()
		{
			if ( this.InstrumentPanel?.GPSReceiver == null )
			{
				return;
			}

			int sweepAngle = 30;
			double innerRing = 100;
			double outerRing = 150;

			HeadingControlSegments.Clear();
			ThrustControlSegments.Clear();

			for ( int startAngle = -75 ; startAngle <= 270 ; startAngle += sweepAngle )
			{
				var item = new ControlSegment ();

				item.SegmentType = ControlSegmentType.Heading;

				int heading = startAngle + ( sweepAngle / 2 ) + 90;

				if ( heading == 360 )
				{
					heading = 0;
				}

				item.Value = heading;

				if ( this.InstrumentPanel.LastFix != null )
				{
					// Inclusive half-sweep test: COG 40 selects 30 only, COG 45 selects both 30
					// and 60.
					item.IsSelected = Math.Abs( this.InstrumentPanel.GPSReceiver.COG - heading ) <= ( sweepAngle / 2 );
				}

				item.Geometry = this.CreateSegment( startAngle, sweepAngle, innerRing, outerRing );

				this.HeadingControlSegments.Add( item );
			}

			sweepAngle = 20;

			innerRing = 175;
			outerRing = 225;

			int thrust = 0;

			// Eleven arcs from -100 to 120 degrees hold thrust 0 to 100 in steps of 10.
			for ( int startAngle = -100 ; startAngle <= 100 ; startAngle += sweepAngle )
			{
				var item = new ControlSegment();

				item.SegmentType = ControlSegmentType.Thrust;
				item.Value = thrust;

				// Speed as a percentage of 25: SOG 10 gives 40 and selects thrust 40; SOG 11.25
				// gives 45 and selects both 40 and 50.
				var speed = this.InstrumentPanel.GPSReceiver.SOG * 100 / 25d;

				if ( this.InstrumentPanel.LastFix != null )
				{
					item.IsSelected = Math.Abs( thrust - speed ) <= 5;
				}

				item.Geometry = this.CreateSegment( startAngle, sweepAngle, innerRing, outerRing );

				this.ThrustControlSegments.Add( item );

				thrust += 10;
			}
		}

		/// <summary>
		/// Returns null without a fix, so the segment skips drawing entirely. When the fix has no
		/// valid pixel position it returns an empty path, which catches no click.
		/// </summary>
		private SKPath CreateSegment( int startAngle, int sweepAngle, double innerRing, double outerRing )
		{
			if ( this.InstrumentPanel?.LastFix == null )
			{
				return null;
			}

			float halfWidth = (float)this.GlobePresenter.GlobeViewer.Width;
			float halfHeight = (float)this.GlobePresenter.GlobeViewer.Height;

			SKPoint origin = new SKPoint ( halfWidth / 2, halfHeight / 2 );

			GPoint gPoint = this.InstrumentPanel.LastFix.GeogPosition.Point;

			origin = PointAdapter.Convert( this.GlobePresenter.GetPixelPoint( gPoint ) );

			SKPath output = new SKPath();

			if ( float.IsNaN( origin.LengthSquared ) )
			{
				return output;
			}

			using ( SKPath segmentOuter = new SKPath() )
			using ( SKPath segmentInner = new SKPath() )
			{
				SKRect rectInner = this.CreateRect( innerRing, origin );

				segmentInner.AddArc( rectInner, startAngle, sweepAngle );

				SKRect rectOuter = this.CreateRect( outerRing, origin );
				segmentOuter.AddArc( rectOuter, startAngle, sweepAngle );

				SKPoint[] pts = new SKPoint[4];

				// Sweeps under 90 degrees make each arc one conic, so Points[0] is its start and
				// Points[2] its end. The four points form a closed band with straight chords.
				pts[0] = segmentInner.Points[2];
				pts[1] = segmentInner.Points[0];
				pts[2] = segmentOuter.Points[0];
				pts[3] = segmentOuter.Points[2];

				output.AddPoly( pts, true );
			
			}

			return output;
		}

		/// <summary>
		/// Square bounding a circle of the given radius: origin (400, 300) and radius 100 give
		/// (300, 200, 500, 400).
		/// </summary>
		private SKRect CreateRect( double innerRing, SKPoint origin )
		{
			float radius = (float) innerRing;

			float left = origin.X - radius;
			float top = origin.Y - radius;
			float right = origin.X + radius;
			float bottom = origin.Y + radius;

			return new SKRect( left, top, right, bottom );
		}
	}
}
