/*
 * Builds S-101 text renderings. A feature's text drawing instructions run through a
 * DrawingInstructionsStateEngine, so each text picks up the transform, line style, geometry and
 * text style captured before it, and is then placed at an anchor. A single point anchors at its
 * projected position. A multi-point collection becomes an open polyline, anchored at an interior
 * grid point for surfaces or at half its length otherwise. Visibility is the AND of all checks
 * added through AddVisibility.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Lua;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101ENCTextPresenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter
    {
        private SkiaHelperExtensions skiaHelper;

        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        public S101ENCTextPresenter(SkiaHelperExtensions skiaHelper) : base(new VisibilityQuery(PresenterBase.AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            // Replaces the always-visible query given to the base, so the result depends on the
            // registered checks.
            this.VisibilityCheck = new VisibilityQuery(AggregateVisibility);
        }

        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        public SkiaHelperExtensions SkiaHelper => skiaHelper;

        public void RenderToLayer(TextPoint point, RenderingResult result)
        {
            SKPoint location = new SKPoint((float)point.Projected.X, (float)point.Projected.Y);

            // Anything else in DataContext yields no text. A feature with no drawing instructions
            // is filtered later, in CreateTextRendering.
            if (point.DataContext is S101Feature s101Feature)
                CreateTextRendering(s101Feature, location, result);
        }

        /// <summary>
        /// Returns true when no checks are registered. It returns false at the first check that
        /// fails, without calling the rest.
        /// </summary>
        protected bool AggregateVisibility()
        {
            foreach (var q in this.visibilityChecks)
            {
                if (!q.Invoke())
                    return false;
            }
            return true;
        }

        void IGlobeTextPointPresenter.RenderToLayer(PointCollection points, RenderingResult result)
        {
            // Delegates a lone point after copying the collection's DataContext onto it, since the
            // point overload reads the feature from the point.
            if (points.PointCount == 1)
            {
                var pt = points.FirstPoint;
                pt.DataContext = points.DataContext;
                this.RenderToLayer(pt, result);
                return;
            }

            // Unlike the symbol presenter, this does not check FeatureDrawingInstruction for null
            // before placement. CreateTextRendering skips features without it.
            if (points.DataContext is S101Feature s101Feature)
            {
                using (SKPath path = new SKPath())
                {
                    SKPoint[] skPoints = points.Points.Select(p => new SKPoint((float)p.Projected.X, (float)p.Projected.Y)).ToArray();
                    path.AddPoly(skPoints, false);

                    // Surfaces anchor inside their outline; other geometry anchors at half the
                    // polyline length.
                    var centroid = s101Feature.GeometricPrimitive == GeometricPrimitive.Surface
                          ? GetInternalCentroid(path)
                          : GetLineCenter(path);

                    // An empty point comes from GetLineCenter when no position was found, and then
                    // no text is made.
                    if (!centroid.IsEmpty)
                        CreateTextRendering(s101Feature, centroid, result);
                }
            }
        }

        /// <summary>
        /// Uses the same search as the symbol presenter. It returns the box centre if that is
        /// inside; otherwise, the inside sample of a 21 by 21 grid (for resolution 20) closest to
        /// that centre. It falls back to the box centre when no sample is inside. For bounds 0..100
        /// by 0..40 the steps are 5 and 2.
        /// </summary>
        private SKPoint GetInternalCentroid(SKPath path, int resolution = 20)
        {
            SKRect bounds = path.TightBounds;
            SKPoint bestPoint = new SKPoint(bounds.MidX, bounds.MidY);

            if (path.Contains(bestPoint.X, bestPoint.Y))
                return bestPoint;

            float stepX = bounds.Width / resolution;
            float stepY = bounds.Height / resolution;
            float minDist = float.MaxValue;

            bool found = false;

            for (int y = 0; y <= resolution; y++)
            {
                for (int x = 0; x <= resolution; x++)
                {
                    float px = bounds.Left + (x * stepX);
                    float py = bounds.Top + (y * stepY);

                    if (path.Contains(px, py))
                    {
                        float d = SKPoint.Distance(new SKPoint(px, py), new SKPoint(bounds.MidX, bounds.MidY));
                        if (d < minDist)
                        {
                            minDist = d;
                            bestPoint = new SKPoint(px, py);
                            found = true;
                        }
                    }
                }
            }

            return found ? bestPoint : new SKPoint(bounds.MidX, bounds.MidY);
        }

        private SKPoint GetLineCenter(SKPath path)
        {
            // Half the measured length of the open polyline gives the anchor. A false result from
            // GetPositionAndTangent falls through to the empty point.
            using (var meas = new SKPathMeasure(path, false, 1f))
            {
                float len = meas.Length;
                if (meas.GetPositionAndTangent(len / 2, out var pos, out var trans))
                    return pos;
            }
            return SKPoint.Empty;
        }

        private void CreateTextRendering(S101Feature s101Feature, SKPoint point, RenderingResult result)
        {
            if (s101Feature == null || s101Feature.FeatureDrawingInstruction == null)
                return;

            // A fresh engine per call means style and transform state never carries between
            // features. It does carry from one visibility group to the next within this feature.
            DrawingInstructionsStateEngine stateEngine = new DrawingInstructionsStateEngine();

            // Groups run in ascending DisplayPriority and hidden groups are skipped, so their
            // style commands never reach the engine.
            foreach (DrawingInstructionVisibility drawingInstructionVisibility in s101Feature.FeatureDrawingInstruction.DrawingInstructions.Keys.OrderBy(vg => vg.DisplayPriority))
            {
                if (drawingInstructionVisibility.IsVisible())
                {
                    foreach (DrawingInstruction command in s101Feature.FeatureDrawingInstruction.DrawingInstructions[drawingInstructionVisibility])
                    {
                        // State commands only update the engine. Order matters, because each text
                        // instruction sees only what was captured before it in this walk.
                        if (command is TransFormationCommand transform)
                        {
                            stateEngine.Capture(transform);
                        }
                        else if (command is LineStyleCommand lineStyle)
                        {
                            stateEngine.Capture(lineStyle, this.skiaHelper);
                        }
                        else if (command is GeometryCommand geometryCommand)
                        {
                            // Geometry is captured with a null second argument, unlike the line
                            // style, which gets the Skia helper.
                            stateEngine.Capture(geometryCommand, null);
                        }
                        else if (command is TextStyleCommand textStyle)
                        {
                            stateEngine.Capture(textStyle);
                        }
                        else if (command is TextDrawingInstruction txtInst)
                        {
                            // Every text instruction gets its own rendering at the same anchor
                            // point, and the instruction's parameters become the text.
                            S101TextRendering rendering = new S101TextRendering(s101Feature, point)
                            {
                                Text = txtInst.Parameters,
                                DisplayPriority = s101Feature.DisplayPriority
                            };


                            // The engine returns the rendering to add, so the reference is
                            // replaced with that result before it goes to the layer.
                            rendering = stateEngine.ProcessS101TextRendering(rendering);

                            result.AddRendering(rendering);
                        }
                    }
                }
            }
        }
    }
}
