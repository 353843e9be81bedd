/*
 * Exposes a map layer's points, lines and polygons filtered for one rendering context: each query
 * sorts its items by display priority and lazily yields only those whose scale range admits the
 * current view scale and whose location overlaps the view bounds. Visibility comes from a
 * replaceable delegate, and the render cache is held by a host layer.
 */
using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class ENCLayer : Layer, ILayerQuery, ICachingLayer
    {
        public const bool encRenderTrace = false;

        public ENCLayer(string name, Func<bool> visibilityCheck, ICachingLayer cacheHost) : base(name)
        {
            this.visibilityCheck = visibilityCheck;
            this.cacheHost = cacheHost;
        }

        /// <summary>
        /// Evaluated on every read, so visibility follows whatever the delegate returns at that
        /// moment.
        /// </summary>
        public override bool Visible => visibilityCheck();

        internal Func<bool> VisibilityCheck { get { return visibilityCheck; } set { visibilityCheck = value; } }

        public IEnumerable<PointCollection> PointsInContext(RenderingContext context)
        {
            foreach (var p in Points.OrderBy(p => p.DisplayPriority))
            {
                // Every point collection must be an ENCPoints, because the cast runs before any
                // filtering.
                var pen = (ENCPoints)p;

                //  don't show point symbols off-screen
                if (p.DataContext is Feature f && f.GeometricPrimitive == GeometricPrimitive.Point &&
                    !context.viewBounds.Contains(p[0].Latitude, p[0].Longitude)) continue;

                // A negative limit means no limit; otherwise the view scale must lie between
                // MaxScale and MinScale, e.g. MinScale 50000 with ViewScale 100000 is skipped.
                if (pen.MinScale >= 0 && pen.MinScale < context.ViewScale ||
                    pen.MaxScale >= 0 && pen.MaxScale > context.ViewScale)
                    continue;

                yield return p;
            }
        }

        public IEnumerable<Line> LinesInContext(RenderingContext context)
        {
            // The sort is ascending, so lower priorities come out first.
            foreach (var l in Lines.OrderBy(p => p.DisplayPriority))
            {
                var segment = (ENCLine)l;
                if (segment.MinScale >= 0 && segment.MinScale < context.ViewScale ||
                    segment.MaxScale >= 0 && segment.MaxScale > context.ViewScale ||
                    !context.viewBounds.Coincides(segment.Bounds, true))
                    continue;

                yield return l;
            }
        }

        public IEnumerable<Polygon> PolygonsInContext(RenderingContext context)
        {
            foreach (var p in Polygons.OrderBy(p => p.DisplayPriority))
            {
                var polygon = (ENCPolygon)p;
                if (polygon.MinScale >= 0 && polygon.MinScale < context.ViewScale ||
                    polygon.MaxScale >= 0 && polygon.MaxScale > context.ViewScale ||
                    !context.viewBounds.Coincides(polygon.Bounds, true))
                    continue;

                yield return p;
            }
        }

        /// <summary>
        /// Images are returned without scale or bounds filtering.
        /// </summary>
        public IEnumerable<Image> ImagesInContext(RenderingContext context) => Images;

        
        public IRenderCache Cache
        {
            get
            {
                // Reads and writes both go through to the host, so this layer keeps no cache of
                // its own.
                return cacheHost.Cache;
            }

            set
            {
                cacheHost.Cache = value;
            }
        }

        private Func<bool> visibilityCheck;
        private ICachingLayer cacheHost;
    }
}
