/*
 * Draws one S100Feature straight onto a Skia canvas. Render passes the feature through three
 * filters in turn: point, curve and surface. Each filter keeps only the drawing instructions and
 * spatial geometry of its own kind, so a feature produces output only from the filters that match
 * its geometry. Pixel positions come from GISView and symbols and paints come from SkiaHelper at
 * draw time. Both must therefore be set before Render is called.
 */
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.S100
{
  public class S100FeatureRendering : ISkiaRendering, IRenderingBase
  {
    /// <summary>
    /// The feature whose instructions and geometry are drawn. It is set once by the constructor and
    /// exposed read-only through S100Feature.
    /// </summary>
    private S100Feature userDefinedCellFeature;
    private int displayPriority;
    private RenderingType renderingType;

    public S100FeatureRendering(S100Feature s100Feature, IGISView gISView, SkiaHelperExtensions skiaHelper)
    {
      GISView = gISView;
      SkiaHelper = skiaHelper;
      userDefinedCellFeature = s100Feature;
    }

    public S100Feature S100Feature
    {
      get { return userDefinedCellFeature; }
    }

    public SkiaHelperExtensions SkiaHelper { get; set; }
    public IGISView GISView { get; set; }

    public int DisplayPriority
    {
      get { return displayPriority; }
      set { displayPriority = value; }
    }
    public RenderingType RenderingType
    {
      get { return renderingType; }
      set { renderingType = value; }
    }

    /// <summary>
    /// Each point instruction paired with a GM_Point draws its symbol at the projected position.
    /// Any exception from symbol lookup, projection or drawing is swallowed for that instruction,
    /// and the loop moves on to the next one.
    /// </summary>
    private void RenderPoint(S100Feature feature, SKCanvas sKCanvas)
    {
      foreach (var instruction in feature.S100_DrawingInstruction)
      {
        if (instruction is S100_PointInstruction pointInstruction)
        {
          if (feature.Spatial is GM_Point gM_Point)
          {
            try
            {
              var symbol = SkiaHelper.GetSkiaSymbol(pointInstruction.Symbol);
              var p = GISView.GetPixelPoint(gM_Point.AsGeogPosition.Point);
              // Symbol coordinates are doubled and then shifted to the pixel point. For example, a
              // symbol vertex at (1,1) with p = (100,50) lands at (102,52).
              var transform = SKMatrix.CreateScaleTranslation(2, 2, p.X, p.Y);
              if (symbol != null)
              {
                sKCanvas.DrawDrawable(symbol, ref transform);
              }
            }
            catch { }
          }
        }
      }
    }

    /// <summary>
    /// Only line instructions are used here, and only when the feature's geometry is a single
    /// GM_Curve. Surfaces are handled by RenderSurface.
    /// </summary>
    private void RenderCurve(S100Feature feature, SKCanvas sKCanvas)
    {
      foreach (var instruction in feature.S100_DrawingInstruction)
      {
        if (instruction is S100_LineInstruction lineInstruction)
        {
          if (feature.Spatial is GM_Curve gM_Curve)
          {
            RenderCurve(lineInstruction, gM_Curve, sKCanvas);
          }
        }
      }
    }

    public void Render(SKCanvas canvas)
    {
      // The order sets the stacking: symbols first, then curves, then surface outlines painted
      // over them.
      RenderPoint(S100Feature, canvas);
      RenderCurve(S100Feature, canvas);
      RenderSurface(S100Feature, canvas);
    }

    /// <summary>
    /// Outlines a surface by drawing each exterior curve with the feature's line instructions. Fill
    /// instructions are not read here.
    /// </summary>
    private void RenderSurface(S100Feature feature, SKCanvas sKCanvas)
    {
      try
      {
        foreach (var instruction in feature.S100_DrawingInstruction)
        {
          if (instruction is S100_LineInstruction lineInstruction)
          {
            if (feature.Spatial is GM_Surface gM_Surface)
            {
              // Each curve of the exterior is drawn in turn. A wrong geometry type is swallowed by
              // the catch below.
              foreach (var curve in ((GM_CompositeCurve)gM_Surface.Exterior).Curves)
              {
                RenderCurve(lineInstruction, curve, sKCanvas);
              }
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Draws one curve with one line instruction. A simple LineStyle and a LineStyleReference are
    /// handled independently, so an instruction that has both is drawn twice, once by each path. A
    /// null curve draws nothing.
    /// </summary>
    private void RenderCurve(S100_LineInstruction instruction, GM_Curve curve, SKCanvas sKCanvas)
    {
      if (curve != null)
      {
        if (instruction.LineStyle != null)
        {
          using (var paint = SkiaHelper.GetSimpleLineStyle(instruction.LineStyle))
          {
            // A circle segment is drawn as a full 360° arc inside its bounding square. For
            // example, a centre at (100,50) with a 10 px radius gives the rect (90,40,110,60).
            if (curve.Curve_Segment is GM_CircleByCenterPoint circleByCenterPoint)
            {
              var position = GISView.GetPixelPoint(circleByCenterPoint.Center.Point);
              // The radius is converted at the centre point, so the pixel size follows the map
              // projection at that location.
              var radiousInPixel = (float)GISView.GetPixelRadius(circleByCenterPoint.Center.Point, circleByCenterPoint.Radius);
              var left = position.X - radiousInPixel;
              var top = position.Y - radiousInPixel;
              var right = position.X + radiousInPixel;
              var bottom = position.Y + radiousInPixel;
              var rect = new SKRect(left, top, right, bottom);
              sKCanvas.DrawArc(rect, 0, 360, false, paint);
            }
            else
            {
              // Any other segment is drawn as a polyline through the curve's boundary points in
              // their stored order.
              var points = GetSkiaPointsFromCurve(curve);
              using (var path = new SKPath())
              {
                // The path is left open, so an open curve gets no segment drawn from its last
                // point back to its first.
                path.AddPoly(points.ToArray(), false);
                sKCanvas.DrawPath(path, paint);
              }
            }
          }
        }
        if (!string.IsNullOrEmpty(instruction.LineStyleReference))
        {
          // A referenced (complex) line style is rendered by the helper, which draws directly on
          // the canvas with the curve's geometry.
          SkiaHelper.RenderCurveComplex(sKCanvas, curve, instruction.LineStyleReference);
        }
      }
    }

    /// <summary>
    /// Projects every boundary position of the curve to a pixel point, keeping the original order.
    /// An empty boundary gives an empty list.
    /// </summary>
    private List<SKPoint> GetSkiaPointsFromCurve(GM_Curve gM_Curve)
    {
      var result = new List<SKPoint>();
      foreach (var point in gM_Curve.Boundary)
      {
        var p = GISView.GetPixelPoint(point.AsGeogPosition.Point);
        SKPoint skPoint = new SKPoint(p.X, p.Y);
        result.Add(skPoint);
      }
      return result;
    }

    public void ApplyTransform(Transforms t)
    {
    }
  }
}
