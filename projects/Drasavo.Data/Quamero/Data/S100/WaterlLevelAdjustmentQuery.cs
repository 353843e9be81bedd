/*
 * Built around one grid feature, this query stores that feature's position as a single point pair
 * keyed by its cell name, and answers by cell name.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using System.Collections.Generic;

namespace Quamero.Data.S100
{
    public class WaterlLevelAdjustmentQuery : IQuery
    {
        private Dictionary<string, HashSet<PointPair>> featureResults = new Dictionary<string, HashSet<PointPair>>();
        public WaterlLevelAdjustmentQuery(GridFeature f) {
            Feature = f;
            var results = new HashSet<PointPair>();

            PointPair result = new PointPair(f.GeogPosition.Point, f.GeogPosition.Point);

            results.Add(result);

            featureResults[f.CellName] = results;
        }

        public HashSet<PointPair> ResultsForFeature(ICellFeature f)
        {
            HashSet<PointPair> results = null;

            if (f is GridFeature feature)
            {
                // Any grid feature from the same cell gets this set; other cells and non-grid
                // features get null.
                featureResults.TryGetValue(feature.CellName, out results);
            }
            return results;
        }

        public GridFeature Feature { get; private set; }

    }
}
