using Drasavo.Data.Navigation;
using System;
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public interface IRoutingLookup
    {
        /// <summary>
        /// Find a Path between 2 Geographic points A and B.
        /// </summary>
        /// <param name="ptA">Source Point</param>
        /// <param name="ptB">Destination Point</param>
        /// <param name="query">Route Query Object For Checking Options</param>
        /// <returns>Geographic Points</returns>
        List<GeogPosition> FindPath(GeogPosition ptA, GeogPosition ptB, RouteQuery query = null, bool checkResources = false);
        /// <summary>
        /// Getter-only, so callers cannot replace the zone sets, though the HashSets themselves
        /// stay mutable.
        /// </summary>
        HashSet<List<global::Drasavo.IO.Spatial.GPoint>> ECAZones { get; }
        HashSet<List<global::Drasavo.IO.Spatial.GPoint>> ECAZonesAsLatLong { get; }
        List<string> GetOptionsList();

        /// <summary>
        /// Unknown identifiers show the description "No Description" rather than failing.
        /// </summary>
        List<RoutingOptionDisplay> GetOptionsDisplayList();
        RouteHelper RouteHelper { get; }

    }
}
