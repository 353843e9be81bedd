/*
 * Places S-101 point symbols. A single projected point gets one S101PointRendering at its
 * position. A multi-point collection is turned into an open Skia polyline and reduced to one
 * anchor: an interior grid point for surfaces, or the half-length point for other geometry.
 * Features without drawing instructions produce nothing. Visibility is the AND of the checks
 * registered through AddVisibility, which replace the base's always-visible default in the
 * constructor.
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
    public class S101ENCSymbolPresenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter
    {
        private SkiaHelperExtensions skiaHelper;

        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        public S101ENCSymbolPresenter(SkiaHelperExtensions skiaHelper) : base(new VisibilityQuery(PresenterBase.AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            this.VisibilityCheck = new VisibilityQuery(AggregateVisibility);
        }

        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        public SkiaHelperExtensions SkiaHelper => skiaHelper;

        public void RenderToLayer(TextPoint point, RenderingResult result)
        {
            // The screen position comes from the point's projected coordinates, narrowed from
            // double to float for Skia.
            SKPoint location = new SKPoint((float)point.Projected.X, (float)point.Projected.Y);

            if (point.DataContext is S101Feature s101Feature && s101Feature.FeatureDrawingInstruction != null)
            {
                // The presenter's current Highlight value is handed to each rendering when it is
                // created.
                var rendering = new S101PointRendering(s101Feature, location, this.SkiaHelper, this.Highlight) { DisplayPriority = s101Feature.DisplayPriority };
                result.AddRendering(rendering);
            }
        }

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
            // A one-point collection is handled as a plain text point. The collection's
            // DataContext is copied onto that point first, because the single-point overload reads
            // the feature from the point itself.
            if (points.PointCount == 1)
            {
                var pt = points.FirstPoint;
                pt.DataContext = points.DataContext;
                this.RenderToLayer(pt, result);
                return;
            }

            if (points.DataContext is S101Feature s101Feature && s101Feature.FeatureDrawingInstruction != null)
            {
                using (var path = new SKPath())
                {
                    // Each point's projected coordinates become a path vertex, and the path is
                    // left open (the close flag is false).
                    var skPoints = points.Points.Select(p => new SKPoint((float)p.Projected.X, (float)p.Projected.Y)).ToArray();
                    path.AddPoly(skPoints, false);

                    // Surfaces get a point inside the outline, so the symbol stays within even a
                    // concave area. Curves and other geometry get the point at half their length.
                    var centroid = s101Feature.GeometricPrimitive == GeometricPrimitive.Surface
                          ? GetInternalCentroid(path)
                          : GetLineCenter(path);

                    if (!centroid.IsEmpty)
                    {
                        var rendering = new S101PointRendering(s101Feature, centroid, this.SkiaHelper, this.Highlight) { DisplayPriority = s101Feature.DisplayPriority };
                        result.AddRendering(rendering);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the bounding-box centre if the path contains it. Otherwise it samples a
        /// (resolution+1) by (resolution+1) grid over the tight bounds, edges included, and keeps
        /// the inside sample nearest the centre. Example: bounds of 100 by 40 with resolution 20
        /// give steps of 5 and 2 over 441 samples. Ties keep the first sample in row-by-row order
        /// because the comparison is strict. If no sample is inside, the box centre is returned
        /// anyway.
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
            // Measures the path without forcing it closed; with the single contour from AddPoly,
            // its length covers the whole polyline. Example: (0,0)-(10,0)-(10,10) has length 20,
            // so the position at 10 is (10,0).
            using (var meas = new SKPathMeasure(path, false, 1f))
            {
                float len = meas.Length;
                if (meas.GetPositionAndTangent(len / 2, out var pos, out var trans))
                    return pos;
            }
            // Returned when no position could be taken. The caller treats an empty point as no
            // placement.
            return SKPoint.Empty;
        }
    }
}
