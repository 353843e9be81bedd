/*
 * Defines a callback that receives a route and, for each discovered dataset, every cell feature
 * mapped to its point pairs.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.Data.S101;
using Quamero.SkiaUI.GlobeViewer;
using System.Collections.Generic;

namespace Quamero.Data.S100
{
    public delegate void OnUpdateResults(Route route, Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> results);
}
