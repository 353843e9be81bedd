/*
 * Builds the Contours object for a globe line once and caches it on the line. Under a lock on that
 * line, the polygon and polyline builders convert the projected points to SKPoint arrays in
 * Orginal, outer ring first and then the holes, and later calls return the cached object.
 * CreateGeometry turns a point array into an SKPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;
using ClipperLib;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Quamero.SkiaUI.GlobeViewer
{
  public class Contours
  {
    /// <summary>
    /// DrawingVisual draws only from this array; the builders below leave it null.
    /// </summary>
    public SKPoint[][] Transformed;
    public List<SKPoint[]> Orginal = new List<SKPoint[]>();
  }

  public static class GeometryFactory
  {
    public static Contours CreatePolygonGeometry(Quamero.GlobeViewer.GlobeView.GlobeData.Line line, List<Quamero.GlobeViewer.GlobeView.GlobeData.Line> holes)
    {
      lock (line)
      {
        // Checked under the lock so concurrent callers build the contours once; later calls return
        // the cached object even when different holes are passed.
        if (line.Contours == null)
        {
          SKPoint[] points = PointAdapter.Convert(line.ProjectedPoints);
          Contours lcontours = new Contours();

          lcontours.Orginal.Add(points);

          if (holes != null)
          {
            for (int i = 0; i < holes.Count(); i++)
            {
              points = PointAdapter.Convert(holes[i].ProjectedPoints);
              lcontours.Orginal.Add(points);
            }
          }

          line.Contours = lcontours;
        }
      }

      return (Contours)line.Contours;
    }

    public static Contours CreatePolylineGeometry(Quamero.GlobeViewer.GlobeView.GlobeData.Line line)
    {
      lock (line)
      {
        if (line.Contours == null)
        {
          SKPoint[] points = PointAdapter.Convert(line.ProjectedPoints);
          Contours lcontours = new Contours();

          lcontours.Orginal.Add(points);

          line.Contours = lcontours;
        }
      }

      return (Contours)line.Contours;
    }



    public static SKPath CreateGeometry(SKPoint[] points, bool isClosed = false)
    {
      var geometry = new SKPath();

      // Fewer than two points give an empty path.
      if (points.Count() >= 2)
      {
        geometry.AddPoly(points, isClosed);
      }

      return geometry;
    }
  }
}
