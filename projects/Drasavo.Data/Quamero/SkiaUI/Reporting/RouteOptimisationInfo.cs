/*
 * Holds distance and cost for a great-circle route and an optimised route, and derives each
 * route's speed and the percentage saved.
 */
namespace Quamero.SkiaUI.Reporting
{
    public class RouteOptimisationInfo
    {
        public double GCDistance;
        public double TotalCostUnOptimised;
        public double OptimisedDistance;
        public double TotalCostOptimised;

        public double GCAdjustedSpeed { get => GCDistance / TotalCostUnOptimised; }
        public double AdjustedSpeedForOptimisedLeg { get => OptimisedDistance / TotalCostOptimised; }

        public double Diff { get => TotalCostUnOptimised - TotalCostOptimised; }
        /// <summary>
        /// For example, an unoptimised cost of 10 and an optimised cost of 8 give a Diff of 2 and a
        /// Saving of 20.
        /// </summary>
        public double Saving { get { return (Diff * 100.0) / TotalCostUnOptimised; } }
    }
}
