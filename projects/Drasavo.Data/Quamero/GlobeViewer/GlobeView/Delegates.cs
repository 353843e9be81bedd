/*
 * Callback types for async loading per RenderingContext, BrushInfo lookup by key, and IS57ENC
 * coverage for given bounds and map scale.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Drasavo.IO.Spatial;
using Drasavo.Data.ENC.SQLDB;

namespace Quamero.GlobeViewer.GlobeView
{
    public delegate Task AsyncLoad(RenderingContext renderingContext);

    public delegate Quamero.Media.BrushInfo BrushInfoProvider(string brushKey);

    public delegate HashSet<IS57ENC> GetCoverage(GBounds bounds, double mapScale);
}
