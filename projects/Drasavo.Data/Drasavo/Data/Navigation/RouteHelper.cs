/*
 * Sums the rhumb-line distances between consecutive positions. A list with zero or one position
 * gives 0, and three positions give the sum of two legs.
 */
using System.Collections.Generic;

namespace Drasavo.Data.Navigation
{
    public class RouteHelper
    {
        public double CalculateTotalDistance(List<GeogPosition> geogPositions)
        {
            double totalDistance = 0;
            for (int i = 0; i < geogPositions.Count - 1; i++)
            {
                totalDistance += geogPositions[i].RLDistTo(geogPositions[i + 1]);
            }
            return totalDistance;
        }
    }
}
