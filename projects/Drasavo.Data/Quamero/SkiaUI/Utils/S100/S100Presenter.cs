/*
 * Turns S100Feature objects attached to layer points and polygons into Skia renderings. Text
 * points yield a symbol rendering or a text rendering for each matching instruction. Polygons and
 * polylines yield an S100FeatureRendering that draws the feature from its own geometry. Visibility
 * starts as always-visible and is replaced by an AND of the checks added through AddVisibility.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.S100
{
  public class S100Presenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter, IGlobeObjectPresenter
  {
    private readonly SkiaHelperExtensions skiaHelper;
    protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

    public S100Presenter(SkiaHelperExtensions skiaHelper, IGISView gISView) : base(AlwaysVisible)
    {
      GISView = gISView;
      this.skiaHelper = skiaHelper;
      // Replaces the always-visible check passed to the base. With no checks added, All returns
      // true, so the layer stays visible.
      VisibilityCheck = AggregateVisibility;
    }

    /// <summary>
    /// Positions come from the point's projected coordinates rather than from the feature's
    /// geometry. Each instruction is tested for both kinds, and any other instruction type is
    /// ignored.
    /// </summary>
    public void RenderToLayer(TextPoint point, RenderingResult result)
    {
      var position = PointAdapter.Convert(point.Projected.X, point.Projected.Y);

      if (point.DataContext is S100Feature feature)
      {
        foreach (var instruction in feature.S100_DrawingInstruction)
        {
          if (instruction is S100_PointInstruction pointInstruction)
          {
            var symbol = skiaHelper.GetSkiaSymbol(pointInstruction.Symbol);
            S100SymbolRendering s100SymbolRendering = new S100SymbolRendering(symbol, position);
            result.AddRendering(s100SymbolRendering);
          }
          if (instruction is S100_TextInstruction textInstruction)
          {
            var paint = skiaHelper.GetTextStyle(textInstruction.TextPoint);
            // The body size is doubled, so a body size of 10 gives a text size of 20.
            var textRender = new TextRendering(textInstruction.TextPoint.Text, position, paint, textInstruction.TextPoint.BodySize * 2);
            result.AddRendering(textRender);
          }
        }
      }
    }

    /// <summary>
    /// The visual is unused. Any object whose DataContext is not an S100Feature produces no
    /// rendering.
    /// </summary>
    public void RenderPolygon(IDrawingVisual visual, Polygon polygon, RenderingResult result)
    {
      var feature = polygon.DataContext as S100Feature;
      if (feature != null)
      {
        var l = new S100FeatureRendering(feature, GISView, SkiaHelper);
        result.AddRendering(l);
      }
    }

    public void RenderPolyline(IDrawingVisual visual, Line line, RenderingResult result)
    {
      var feature = line.DataContext as S100Feature;
      
      if (feature != null)
      {
        var l = new S100FeatureRendering(feature, GISView, SkiaHelper);
        result.AddRendering(l);
      }
    }

    public SkiaHelperExtensions SkiaHelper
    {
      get { return skiaHelper; }
    }

    protected bool AggregateVisibility() => visibilityChecks.All((check) => check());

    /// <summary>
    /// Only single-point collections are rendered, which matches the one-point collections built by
    /// S100GMLLayerProvider. Larger or empty collections produce nothing.
    /// </summary>
    void IGlobeTextPointPresenter.RenderToLayer(PointCollection points, RenderingResult result)
    {
      if (points.PointCount == 1)
      {
        RenderToLayer(points[0], result);
      }
    }

    public void AddVisibility(VisibilityQuery check)
    {
      visibilityChecks.Add(check);
    }
  }

}
