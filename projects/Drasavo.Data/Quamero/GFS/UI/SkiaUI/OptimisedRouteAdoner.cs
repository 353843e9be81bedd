/*
 * Draws the results of a route search in two layers. The first layer is the positions the search
 * visited, taken from the keys of each CameFrom map. The second is the recommended routes, drawn
 * over them with the alternative-route pen. Visited positions are grouped by longitude. Each group
 * gets a vertical line from its lowest to its highest latitude and a short horizontal tick at
 * every position. The concurrent collections let enumeration proceed while results are still being
 * added. ClearResults empties both collections and requests a redraw.
 */
using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.Navigation;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections.Concurrent;

namespace Quamero.GFS.UI.SkiaUI
{
    public class OptimisedRouteAdoner : AdornerBase
    {
		/// <summary>
		/// Holds one suggested route per start point.
		/// </summary>
		public ConcurrentDictionary<RoutePoint,List<GeogPosition>> Recommended = new ConcurrentDictionary<RoutePoint,List<GeogPosition>>();
		/// <summary>
		/// Each entry is one search's map of position to predecessor. Only the keys are drawn.
		/// </summary>
		public ConcurrentBag<Dictionary<GeogPosition, GeogPosition>> CameFrom = new ConcurrentBag<Dictionary<GeogPosition, GeogPosition>>();

		public OptimisedRouteAdoner(GlobePresenter presenter) : base(presenter)
		{
		}

		/// <summary>
		/// The visited positions first, the recommended routes over them.
		/// </summary>
		public override void Render(SKCanvas skCanvas)
		{
			PlotCameFrom(skCanvas);
			PlotRecommended(skCanvas);
		}

		void PlotRecommended(SKCanvas drawingContext)
		{
			if(Recommended != null)
			{
				foreach(var  suggested in Recommended.Values)
				{
					var pen = AdornerHelper.AlternativeRoutePen;
					Line line = new Line();
					foreach(GeogPosition pos in suggested)
					{
						line.Add(new LinePoint(pos.Point));	
					}
					AdornerHelper.PlotLine(GISView, drawingContext, pen, line);
				}
			}
		}

		void PlotCameFrom(SKCanvas drawingContext)
		{
			var paint = new SKPaint();
			paint.Color = SKColors.Gray;
			var horizontalPaint = new SKPaint { Color = SKColors.Gray, StrokeWidth = 0.3f };
			if(CameFrom != null)
			{
				foreach(var cmFrom in CameFrom)
				{
					foreach(var byLongitude in cmFrom.Keys.GroupBy(gp => gp.Longitude))
					{
						// E.g. keys at latitudes 10, 12 and 11 on longitude 5 give a line from 10
						// to 12 with three ticks. A lone position gives a zero-length line and one
						// tick.
						var maxLatitude = byLongitude.Max(p => p.Latitude);
						var minLatitude = byLongitude.Min(p => p.Latitude);
						var longitude = byLongitude.Key;
						var fromGeog = new GeogPosition(minLatitude, longitude);
						var toGeog = new GeogPosition(maxLatitude, longitude);
						PlotLine(drawingContext, horizontalPaint, fromGeog, toGeog);
						PlotHorizontalLine(drawingContext, horizontalPaint, byLongitude);
					}
				}
			}
		}
		public void AddSuggested(RoutePoint startPoint, List<GeogPosition> suggested)
		{
			// TryAdd ignores a second route for a start point that already has one. ClearResults
			// must run before it can be replaced.
			Recommended.TryAdd(startPoint, suggested);
			InvalidateVisual();
		}
		public void ClearResults()
		{
			Recommended.Clear();
			// The bag is replaced with a new empty one rather than emptied in place.
			CameFrom = new ConcurrentBag<Dictionary<GeogPosition, GeogPosition>>();
			InvalidateVisual();
		}
		void PlotLine(SKCanvas drawingContext, SKPaint pen, GeogPosition fromGeog, GeogPosition toGeog)
		{
			var from = GISView.GetPixelPoint(fromGeog.Point);
			var to = GISView.GetPixelPoint(toGeog.Point);
			var canvasFrom = PointAdapter.Convert(from);
			var canvasTo = PointAdapter.Convert(to);
			drawingContext.DrawLine(canvasFrom, canvasTo, pen);
		}
		
		void PlotHorizontalLine(SKCanvas drawingContext, SKPaint pen, IEnumerable<GeogPosition> positions)
		{
			foreach(var position in positions)
			{
				var from = GISView.GetPixelPoint(position.Point);
				var canvasFrom = PointAdapter.Convert(from);
				// Each tick spans 5 pixels either side of the position at the same height.
				var canvasfrom = new SKPoint(canvasFrom.X - 5, canvasFrom.Y);
				var canvasTo = new SKPoint(canvasFrom.X + 5, canvasFrom.Y);
				drawingContext.DrawLine(canvasfrom, canvasTo, pen);
			}
		}
	}
}
