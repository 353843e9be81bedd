using System.Collections.Generic;

using Quamero.Data.IHO.Model;

namespace Drasavo.Data.Query
{
    /// <summary>
    /// A generic query lib for on-screen queries.
    /// </summary>
    public interface IQuery
    {
        /// <summary>
        /// Given some kind of polygon(feature), what points (pairs) are inside the shape?
        /// </summary>
        /// <param name="f">Polygon(feature)</param>
        /// <returns>Points that are inside that feature</returns>
        HashSet<PointPair> ResultsForFeature(ICellFeature f);
    }
}
