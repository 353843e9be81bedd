using System.Collections.Generic;
using System.Linq;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// A plain layer that answers the render queries itself: its contents are handed out in
    /// ascending display priority, so higher priorities are drawn on top.
    /// </summary>
    public class QueryLayer : GlobeData.Layer, ILayerQuery
    {
        public QueryLayer(string name) : base(name)
        {
        }

        // ---------------------------------------------------------------------
        // ILayerQuery
        public IEnumerable<GlobeData.PointCollection> PointsInContext(RenderingContext context)
        {
            return Points.OrderBy(p => p.DisplayPriority);
        }

        public IEnumerable<GlobeData.Line> LinesInContext(RenderingContext context)
        {
            return Lines.OrderBy(l => l.DisplayPriority);
        }

        public IEnumerable<GlobeData.Polygon> PolygonsInContext(RenderingContext context)
        {
            return Polygons.OrderBy(p => p.DisplayPriority);
        }

        public IEnumerable<GlobeData.Image> ImagesInContext(RenderingContext context)
        {
            return Images;
        }
    }
}
