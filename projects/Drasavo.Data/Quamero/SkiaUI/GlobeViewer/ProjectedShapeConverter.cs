/*
 * Converts between geographic shapes and projected Skia geometry through one projection held for
 * the instance's lifetime. Each point of each shape part goes through the projection and
 * PointAdapter to become an SKPoint, and those point arrays are turned into fill or line paths.
 * The reverse direction deprojects every point of a path and wraps them in a single-part polygon
 * Shape.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.S57;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using SkiaSharp;
using System.Collections.Generic;

namespace Quamero.SkiaUI.GlobeViewer
{
	/// <summary>
	/// This class convert GPoints or Shapeoints to projected points ans vice versa.
	/// </summary>
	public class ProjectedShapeConverter
	{
		IProjection projection;
		
		public ProjectedShapeConverter(IProjection projection = null)
		{
			// A null argument, which is also the default, falls back to a new MercatorProjection,
			// so the Projection property is never null after construction.
			if (projection == null)
				this.projection = new MercatorProjection();
			else
				this.projection = projection;
		}

		/// <summary>
		/// Returns Shapped points from a Shape.
		/// </summary>
		/// <param name="shape"></param>
		/// <returns></returns>
		public List<SKPoint[]> GetSKPointsFromShape(Shape shape)
		{
			var pts = new List<SKPoint[]>();

			// Each part yields its own SKPoint array of the same length, in the same order as the
			// shape's parts.
			foreach (GPoint[] gPts in shape.Parts)
			{
				var projPts = new SKPoint[gPts.Length];
				var i = 0;

				foreach (var gPt in gPts)
				{
					var projPt = GetProjectedPoint(gPt);
					projPts[i] = projPt;
					++i;
				}
				pts.Add(projPts);
			}
			return pts;
		}

		public SKPoint GetProjectedPoint(GPoint pt)
		{
			return PointAdapter.Convert(Projection.Project(pt));
		}

		public SKPath GetPolygonPathFromShape(Shape shape)
		{
			var polygons = GetSKPointsFromShape(shape);
			var path = new SKPath();
			// Winding fill means areas where overlapping contours wind the same way are filled
			// rather than cancelling out.
			path.FillType = SKPathFillType.Winding;

			var i = 0;
			foreach (var skPoints in polygons)
			{

				if (i == 0)
					path.AddPoly(skPoints);


				path.AddPoly(skPoints);
			}
			return path;
		}

		public SKPath GetLinePathFromShape(Shape shape)
		{
			var polylines = GetSKPointsFromShape(shape);
			var path = new SKPath();
			// Only the first part is used, added with close set to false so the path stays an open
			// polyline.
			path.AddPoly(polylines[0], false);
			return path;
		}

		GPoint[] GetDeProjectedPointsFromPath(SKPath sKPath)
		{
			var pts = new GPoint[sKPath.Points.Length];
			for (int i = 0; i < sKPath.Points.Length; i++)
			{
				var pt = sKPath.Points[i];
				// Path points are taken from SKPath.Points, so every stored point is deprojected,
				// whatever verbs join them.
				pts[i] = Projection.Deproject(pt.X, pt.Y);
			}
			return pts;
		}

		public Shape GetPolygonFromPath(SKPath sKPath)
		{
			var pts = GetDeProjectedPointsFromPath(sKPath);
			// The single parts entry holds the point count, so all deprojected points form one
			// ring.
			int[] parts = new int[1] { pts.Length };
			return new Shape(ShapeType.Polygon, pts, parts);
		}
		/// <summary>
		/// The current projection use by this instance.
		/// </summary>
		public IProjection Projection
		{
			get
			{
				return projection;
			}
		}
	}
}
