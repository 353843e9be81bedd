/*
 * Filters a layer's primitives for one render pass. Points, lines and polygons are each sorted by
 * DisplayPriority and dropped when their scale limits exclude the current view scale. Lines and
 * polygons are also dropped when their bounds miss the view bounds. Images pass through
 * unfiltered. Each method is a lazy iterator, so the filtering runs only as the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Utils;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.CM93CellProvider
{
  public class CM93Layer : Layer, ILayerQuery
  {
    public CM93Layer(string name, CM93LayerProvider layerProvider)
      : base(name)
    {
      LayerProvider = layerProvider;
    }

    public CM93LayerProvider LayerProvider { get; private set; }

    public IEnumerable<PointCollection> PointsInContext(RenderingContext context)
    {
      foreach (var p in Points.OrderBy(p => p.DisplayPriority))
      {
        var point = p as ENCPoints;
        // A negative MinScale turns this test off. With MinScale 50000 and ViewScale 60000, the
        // point is skipped because 50000 < 60000.
        if ((point.MinScale >= 0) && (point.MinScale < context.ViewScale))
          continue;
        // A negative MaxScale turns this test off. With MaxScale 20000 and ViewScale 10000, the
        // point is skipped, so it shows only when ViewScale lies between MaxScale and MinScale,
        // inclusive.
        if ((point.MaxScale >= 0) && (point.MaxScale > context.ViewScale))
          continue;

        yield return p;
      }
    }

    public IEnumerable<Line> LinesInContext(RenderingContext context)
    {
      foreach (var p in Lines.OrderBy(p => p.DisplayPriority))
      {
        var line = p as ENCLine;
        if ((line.MinScale >= 0) && (line.MinScale < context.ViewScale))
          continue;
        if ((line.MaxScale >= 0) && (line.MaxScale > context.ViewScale))
          continue;
        // Culls against the view bounds after the cheaper scale checks.
        if (!context.viewBounds.Coincides(line.Bounds, true))
          continue;
        yield return p;
      }
    }

    public IEnumerable<Polygon> PolygonsInContext(RenderingContext context)
    {
      foreach (var p in Polygons.OrderBy(p => p.DisplayPriority))
      {
        var poly = p as ENCPolygon;
        if ((poly.MinScale >= 0) && (poly.MinScale < context.ViewScale))
          continue;
        if ((poly.MaxScale >= 0) && (poly.MaxScale > context.ViewScale))
          continue;
        if (!context.viewBounds.Coincides(poly.Bounds, true))
          continue;
        yield return p;
      }
    }

    /// <summary>
    /// Returns the whole Images collection unsorted, unlike the three methods above.
    /// </summary>
    public IEnumerable<Image> ImagesInContext(RenderingContext context)
    {
      // For now, don't try to cull images.
      return Images;
    }
  }
}
