/*
 * Defines queries that return point collections, lines, polygons and images for a given
 * RenderingContext, one method for each of the four kinds that ILayer also exposes as plain
 * collections.
 */
using Quamero.GlobeViewer.GlobeView;
using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
	public interface ILayerQuery
	{
        IEnumerable<GlobeData.PointCollection> PointsInContext(RenderingContext context);
        IEnumerable<GlobeData.Line> LinesInContext(RenderingContext context);
        IEnumerable<GlobeData.Polygon> PolygonsInContext(RenderingContext context);
        IEnumerable<GlobeData.Image> ImagesInContext(RenderingContext context);
    }
}
