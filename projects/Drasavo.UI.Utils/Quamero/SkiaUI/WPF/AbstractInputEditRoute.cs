/*
 * Hit-tests pixel positions against the points and legs of the selected route and edits that
 * route. TrySelectedRoutePoint picks the nearest point within AdornerHelper.Proximity and starts
 * dragging it. TryInsertRoutePoint finds a leg under the pointer and records InsertIndex, which
 * InsertRoutePoint then uses to add a new point. Each test is repeated with longitude offsets of
 * -360 and +360 as well as 0.
 */
namespace Quamero.SkiaUI.WPF
{
	using System;
	using System.Windows;
	using Drasavo.Data.Navigation;
	using Quamero.GlobeViewer.GlobeView;
	using Quamero.SkiaUI.GlobeViewer;
	using SkiaSharp;
	using Drasavo.Navigation;
	using Quamero.SkiaUI.Utils.Adorners;

	public class AbstractInputEditRoute : AbstractMultiTouchHelper
	{
		/// <summary>
		/// This is the smallest pixel distance accepted so far in a selection pass. CanSelect
		/// accepts only distances no larger than it, and TrySelectedRoutePoint resets it before
		/// each pass.
		/// </summary>
		private double nearest = 999999999.0;

		public AbstractInputEditRoute(GlobePresenter presenter)
			: base(presenter)
		{
		}

		public RoutePoint SelectedRoutePoint
		{
			get
			{
				RoutePoint routePoint = null;
				
				if (this.RouteAdorner.AllRoutes.SelectedRoute != null)
				{
					routePoint = this.RouteAdorner.AllRoutes.SelectedRoute.SelectedRoutePoint;
				}
				
				return routePoint;
			}

			set
			{
				if (this.RouteAdorner.AllRoutes.SelectedRoute != null)
				{
					this.RouteAdorner.AllRoutes.SelectedRoute.SelectedRoutePoint = value;					
				}
			}
		}

		/// <summary>
		/// Selects a route point for moving.
		/// </summary>
		/// <param name="currentPoint">Start point.</param>
		public bool TrySelectedRoutePoint(SKPoint currentPoint, bool displayEditor = false)
		{
			bool result = false;
			
			if (this.RouteAdorner != null && this.RouteAdorner.AllRoutes != null && this.RouteAdorner.AllRoutes.SelectedRoute != null)
			{
				RoutePoint routePointSelected = null;
				this.nearest = 999999999.0;

				bool selectionAllowed = false;

				// With displayEditor set, selection ignores the tool mode and any pending
				// operation; otherwise it needs DistanceBearing mode with no operation pending.
				if (displayEditor)
				{
					selectionAllowed = true;
				}
				else
				{
					selectionAllowed = this.GlobeViewer.MouseToolMode == MouseToolMode.DistanceBearing && this.MouseDownOperation == MouseDownOperation.None;
				}

				if (selectionAllowed)
				{
					foreach (Route r in this.RouteAdorner.AllRoutes)
					{
						if (r == this.RouteAdorner.AllRoutes.SelectedRoute)
						{
							// Every point is tested with no early exit, and a later point replaces
							// the selection whenever it is at least as close, so on equal
							// distances the last one in route order wins.
							for (int i = 0; i < r.Count; i++)
							{
								routePointSelected = r.RoutePoints[i];

								if (this.CanSelect(currentPoint, routePointSelected, 0)
									|| this.CanSelect(currentPoint, routePointSelected, -360)
									|| this.CanSelect(currentPoint, routePointSelected, 360))
								{
									result = true;
									this.RouteAdorner.AllRoutes.SelectedRoute.SelectedRoutePoint = routePointSelected;
									// Because the operation is now DragRouteMDIPoint, a later call
									// fails the mode check unless displayEditor is set.
									this.MouseDownOperation = MouseDownOperation.DragRouteMDIPoint;
									this.RouteAdorner.InvalidateVisual();
								}
							}	
						}
					}
				}
			}

			return result;
		}
       
		private bool CanSelect(SKPoint currentPoint, RoutePoint routePoint, int offset)
		{
			bool result = false;
			// The offset is passed to Clone in the longitude position before the point is
			// projected to pixels.
			var gPoint = new Drasavo.IO.Spatial.GPoint(routePoint.Longitude, routePoint.Latitude).Clone(offset, 0);
			
			var pt = this.GlobeViewer.GetPixelPoint(gPoint);
			SKPoint pt2 = new SKPoint((float)pt.X, (float)pt.Y);

			var distance = AdornerHelper.DistanceBetween(currentPoint, pt2);
			
			// Example: with a Proximity of 10, a point 6 pixels away is accepted and lowers
			// nearest to 6, after which one 8 pixels away is rejected.
			if (distance < AdornerHelper.Proximity && distance <= this.nearest)
			{
				this.nearest = distance;
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Insert new route point.
		/// </summary>
		/// <param name="currentPoint">Start point.</param>
		public void TryInsertRoutePoint(SKPoint currentPoint)
		{
			// A leg found on an earlier call is cleared first, so the search below runs afresh.
			if (this.GlobeViewer.MouseToolMode == MouseToolMode.DistanceBearing
				&& this.MouseDownOperation == MouseDownOperation.AddRouteMDIPoint2)
			{
				this.MouseDownOperation = MouseDownOperation.None;
			}

			if (this.GlobeViewer.MouseToolMode == MouseToolMode.DistanceBearing 
				&& this.MouseDownOperation == MouseDownOperation.None 
				&& this.RouteAdorner.AllRoutes.SelectedRoute != null)
			{
				// Legs run from point m to m + 1, so a route with fewer than two points has none;
				// if several legs match, the last one sets InsertIndex, and m + 1 puts the new
				// point between the leg's ends.
				for (int m = 0; m < this.RouteAdorner.AllRoutes.SelectedRoute.Count - 1; m++)
				{
					var routePoint1 = this.RouteAdorner.AllRoutes.SelectedRoute.RoutePoints[m];					
					var routePoint2 = this.RouteAdorner.AllRoutes.SelectedRoute.RoutePoints[m + 1];

					if (this.TestProximity(currentPoint, routePoint1, routePoint2, 0) 
						|| this.TestProximity(currentPoint, routePoint1, routePoint2, -360) 
						|| this.TestProximity(currentPoint, routePoint1, routePoint2, 360))
					{
						this.MouseDownOperation = MouseDownOperation.AddRouteMDIPoint2;
						this.RouteAdorner.AllRoutes.SelectedRoute.InsertIndex = m + 1;
					}
				}
			}
		}

		public bool TryEditRoutePoint(Point currentPoint)
		{
			return false;
		}
        
		private bool TestProximity(SKPoint currentPoint, RoutePoint routePoint1, RoutePoint routePoint2, int offset)
		{
			bool result = false;
			Point s, e;
				
			Drasavo.IO.Spatial.GPoint cur = new Drasavo.IO.Spatial.GPoint(currentPoint.X, currentPoint.Y);

			var newPoint = AdornerHelper.DenormaliseForDisplay(routePoint1.Point, routePoint2.Point);
			s = this.GlobeViewer.GetPixelPoint(new Drasavo.IO.Spatial.GPoint(routePoint1.Longitude, routePoint1.Latitude).Clone(offset, 0));
			Drasavo.IO.Spatial.GPoint p = new Drasavo.IO.Spatial.GPoint(s.X, s.Y);
			e = this.GlobeViewer.GetPixelPoint(new Drasavo.IO.Spatial.GPoint(newPoint.x, newPoint.y).Clone(offset, 0));
			var p1 = new Drasavo.IO.Spatial.GPoint(e.X, e.Y);
				
			double maxY = Math.Max(s.Y, e.Y);
			double minY = Math.Min(s.Y, e.Y);

			double maxX = Math.Max(s.X, e.X);
			double minX = Math.Min(s.X, e.X);
			
			// The pointer must lie strictly inside the leg's pixel bounding box before its
			// distance to the line is measured, which limits hits to the span between the ends.
			if ((currentPoint.X > minX && currentPoint.X < maxX) && currentPoint.Y < maxY && currentPoint.Y > minY)
			{
				// The leg's line y = gradient·x + c1 is intersected with the perpendicular through
				// the pointer, and the pointer's distance to that foot is compared with Proximity.
				var gradient = EquationOfLine.GetGradient(p, p1);
				var perpGradient = EquationOfLine.GetPerpendicularGradient(p, p1);
				var c1 = EquationOfLine.GetC(p, gradient);
				var c2 = EquationOfLine.GetC(cur, perpGradient);
				var pt = EquationOfLine.GetInterSection(gradient, c1, perpGradient, c2);
				var distance = EquationOfLine.DistanceBetween(cur, pt);

				result = distance < AdornerHelper.Proximity;
			}

			return result;
		}

		/// <summary>
		/// Insert route point.
		/// </summary>
		/// <param name="currentPoint">Start point.</param>
		public void InsertRoutePoint(SKPoint currentPoint)
		{
			var geoPoint = this.GlobeViewer.GetGeographicPoint(new Point(currentPoint.X, currentPoint.Y));
			// NewRoutePoint receives the latitude (y) before the longitude (x) of the converted
			// point.
			RoutePoint routePoint =
				this.RouteAdorner.AllRoutes.SelectedRoute.NewRoutePoint(geoPoint.y, geoPoint.x);

			var index = this.RouteAdorner.AllRoutes.SelectedRoute.InsertIndex;

			// A point inserted after an existing one inherits its cross-track limit; at index 0 it
			// keeps whatever NewRoutePoint gave it.
			if (index > 0)
			{
				var crosstrack = this.RouteAdorner.AllRoutes.SelectedRoute.RoutePoints[index - 1].CrossTrackLimit;
				routePoint.CrossTrackLimit = crosstrack;
			}
            
			// InsertIndex comes from the last matching TryInsertRoutePoint, so that call must come
			// first.
			this.RouteAdorner.AllRoutes.SelectedRoute.Insert(
				this.RouteAdorner.AllRoutes.SelectedRoute.InsertIndex,	routePoint);
			this.RouteAdorner.AllRoutes.SelectedRoute.SelectedRoutePoint = routePoint;
			
			this.RouteAdorner.InvalidateVisual();
		}
	}
}
