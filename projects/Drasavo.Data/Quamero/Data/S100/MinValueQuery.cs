/*
 * Answers every feature with the position of the one stored minimum, so its results mark a single
 * spot whichever feature is asked about.
 */
using Drasavo.Data.Query;
using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100
{
    public class MinValueQuery : IQuery
    {
        IMinimumValueFound minValueFound;

        public MinValueQuery(IMinimumValueFound minValueFeature)
        {
            minValueFound = minValueFeature;
        }

        public HashSet<PointPair> ResultsForFeature(ICellFeature f)
        {
            // The argument f is not used, and the pair repeats the same point at both ends.
            PointPair result = new PointPair(minValueFound.GeogPosition.Point, minValueFound.GeogPosition.Point);
            return new HashSet<PointPair>() { result };
        }

    }
}
