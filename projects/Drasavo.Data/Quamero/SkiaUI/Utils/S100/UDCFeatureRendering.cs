/*
 * Draws one user-defined cell feature on a Skia canvas as a symbol, a line or a filled area.
 * Render calls the point, curve and surface routines in turn, and each returns without drawing
 * unless the feature's geometry is of its type. Geographic positions are turned into pixels
 * through GISView at draw time. Styling comes either from a custom line style string or from
 * SkiaHelper lookups by style and fill names. Errors in the point, custom curve and surface
 * routines are caught and ignored, leaving that feature undrawn.
 */
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Quamero.SkiaUI.Utils.S100
{
    public class UDCFeatureRendering : SkiaUI.GlobeViewer.ISkiaRendering
    {
        private UserDefinedCellFeature userDefinedCellFeature;
        public UDCFeatureRendering(UserDefinedCellFeature userDefinedCellFeature, IGISView gISView, SkiaHelperExtensions skiaHelper)
        {
            this.GISView = gISView;
            this.SkiaHelper = skiaHelper;
            this.userDefinedCellFeature = userDefinedCellFeature;
        }

        public UserDefinedCellFeature UserDefinedCellFeature => this.userDefinedCellFeature;

        public SkiaHelperExtensions SkiaHelper { get; set; }

        public IGISView GISView { get; set; }

        int displayPriority;
        public int DisplayPriority { get => displayPriority; set => displayPriority = value; }
        RenderingType renderingType;
        public RenderingType RenderingType { get => renderingType; set => renderingType = value; }

        /// <summary>
        /// Needs both a style name and a point geometry. The symbol is drawn at twice its size,
        /// translated so its origin sits on the feature's pixel position, and it is skipped when
        /// the lookup returns null.
        /// </summary>
        private void RenderPoint(UserDefinedCellFeature feature, SkiaSharp.SKCanvas sKCanvas)
        {
            if (!string.IsNullOrEmpty(feature.Style) && feature.Spatial is GM_Point point)
            {
                try
                {
                    var symbol = SkiaHelper.GetSkiaSymbol(feature.Style);
                    var ppoint = GISView.GetPixelPoint(point.AsGeogPosition.Point);
                    var mtx = SKMatrix.CreateScaleTranslation(2, 2, ppoint.X, ppoint.Y);
                    if (symbol != null)
                        sKCanvas.DrawDrawable(symbol, ref mtx);
                }
                catch { }
            }
        }


        /// <summary>
        /// Handles curve geometry only; UseCustomStyle chooses between the custom line style string
        /// and SkiaHelper's named complex line style.
        /// </summary>
        private void RenderCurve(UserDefinedCellFeature feature, SkiaSharp.SKCanvas sKCanvas)
        {
            var curve = feature.Spatial as GM_Curve;
            if (curve == null)
                return;

            if (feature.UseCustomStyle)
            {
                RenderCurveCustomStyle(sKCanvas, curve, feature.CustomStyle);
            }
            else
            {
                RenderCurveComplex(sKCanvas, curve, feature.Style);
            }
        }

        public void Render(SKCanvas canvas)
        {
            RenderPoint(UserDefinedCellFeature, canvas);
            RenderCurve(UserDefinedCellFeature, canvas);
            RenderSurface(UserDefinedCellFeature, canvas);
        }

        private void RenderCurveComplex(SKCanvas sKCanvas, GM_Curve curve, string style)
        {
            SkiaHelper.RenderCurveComplex(sKCanvas, curve, style);
        }

        /// <summary>
        /// Each consecutive pair of boundary points is stroked as its own path with a newly created
        /// paint. Example: four boundary points give three separate segments; one point or none
        /// draws nothing.
        /// </summary>
        private void RenderCurveCustomStyle(SKCanvas sKCanvas, GM_Curve curve, string style)
        {
            var custom_line_style = new CustomLineStyle(style);
            using (var test_paint = custom_line_style.CreatePaint())
            {
                try
                {
                    // A curve needs at least two boundary points, forming a single segment, to be
                    // drawn by this path.
                    if (curve.Boundary.Count > 1)
                    {
                        for (int i = 0; i < curve.Boundary.Count - 1; i++)
                        {
                            var p0 = GISView.GetPixelPoint(curve.Boundary[i].AsGeogPosition.Point);
                            var p1 = GISView.GetPixelPoint(curve.Boundary[i + 1].AsGeogPosition.Point);
                            SKPoint sp0 = new SKPoint(p0.X, p0.Y);
                            SKPoint sp1 = new SKPoint(p1.X, p1.Y);
                            using (var paint = new CustomLineStyle(style).CreatePaint())
                            {
                                paint.IsStroke = true;
                                using (var path = new SKPath())
                                {
                                    path.MoveTo(sp0.X, sp0.Y);
                                    path.LineTo(sp1.X, sp1.Y);
                                    if (paint != null)
                                        sKCanvas.DrawPath(path, paint);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }


            }
            return;
        }

        /// <summary>
        /// Only the first curve of the exterior is used, and Exterior must be a GM_CompositeCurve;
        /// otherwise the cast yields null and the exception that follows is swallowed by the catch.
        /// The outline is drawn first and the polygon fill afterwards; with a custom style the fill
        /// reuses the line style's paint switched to fill mode.
        /// </summary>
        private void RenderSurface(UserDefinedCellFeature feature, SkiaSharp.SKCanvas sKCanvas)
        {
            try
            {
                var surface = feature.Spatial as GM_Surface;
                if (surface != null)
                {
                    var rindCurve = (surface.Exterior as GM_CompositeCurve).Curves.FirstOrDefault();//Exterior ring only for now.

                    if (rindCurve != null)
                    {
                        var points = GetSkiaPointsFromCurve(rindCurve);
                        using (var path = new SKPath())
                        {
                            // AddPoly with close set to true joins the last point back to the
                            // first.
                            path.AddPoly(points.ToArray(), true);
                            if (feature.UseCustomStyle)
                            {
                                RenderCurveCustomStyle(sKCanvas, rindCurve, feature.CustomStyle);
                                using (var fill_paint = new CustomLineStyle(feature.CustomStyle).CreatePaint())
                                {
                                    fill_paint.IsStroke = false;
                                    sKCanvas.DrawPath(path, fill_paint);
                                }
                            }
                            else
                            {
                                RenderCurveComplex(sKCanvas, rindCurve, feature.Style);
                                // Without a fill name only the outline is drawn.
                                if (!string.IsNullOrEmpty(feature.Fill))
                                {
                                    var paint = SkiaHelper.GetAreaFill(feature.Fill);
                                    sKCanvas.DrawPath(path, paint);
                                }
                            }

                        }
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// Projects each boundary position to pixels, keeping boundary order.
        /// </summary>
        private List<SKPoint> GetSkiaPointsFromCurve(GM_Curve gM_Curve)
        {
            List<SKPoint> points = new List<SKPoint>();

            foreach (var i in gM_Curve.Boundary)
            {
                var pc = GISView.GetPixelPoint(i.AsGeogPosition.Point);
                var point = new SKPoint(pc.X, pc.Y);
                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Left empty: pixel positions are recomputed from GISView on every Render.
        /// </summary>
        public void ApplyTransform(Transforms t)
        {
        }
    }
}
