/*
 * Estimates the time to sail one leg with a tidal stream added to the ship's own velocity.
 * GetOptimisationWeight takes the rhumb-line distance and course from GeogPosition and divides the
 * distance by either the still-water speed or the size of the combined ship and tide velocity.
 */
using System;
using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    public class TideMeasurementCurrent : CurrentMeasurement
    {
        private const double RADTODEGREES = 57.29578;

        /// <summary>
        /// Return the minimum time taken to get between these points given the condtiions
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="expectedSpeed"></param>
        /// <param name="TideSpeed"></param>
        /// <param name="TideCog"></param>
        /// <returns></returns>
        public double GetOptimisationWeight(GeogPosition start, GeogPosition end, double expectedSpeed, double TideSpeed, double TideCog)
        {
            var distance = start.RLDistTo(end);
            if (TideSpeed > 0)
            {
                var desiredCOG = start.RLCourseTo(end);

                // Bearings are turned into radians; sine gives the east part and cosine the north
                // part. At 10 on course 0 with a tide of 2 setting 180 the sum is 8, so the weight
                // is distance / 8.
                var xPlat = expectedSpeed * Math.Sin(desiredCOG / RADTODEGREES);
                var xTide = TideSpeed * Math.Sin(TideCog / RADTODEGREES);

                var yPlat = expectedSpeed * Math.Cos(desiredCOG / RADTODEGREES);
                var yTide = TideSpeed * Math.Cos(TideCog / RADTODEGREES);

                var xTot = xPlat + xTide;
                var yTot = yPlat + yTide;
                // Only the size of the summed vector is used, not its direction.
                var spdVector = Math.Pow(xTot * xTot + yTot * yTot, 0.5);

                return distance / (spdVector == 0 ? double.MinValue : spdVector);
            }

            // A tide speed of zero or below falls back to distance over the expected speed.
            return distance / expectedSpeed;
        }
    }
}
