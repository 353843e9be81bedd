/*
 * Estimates how far a vessel's speed drops in waves. Wind speed in knots is mapped to a
 * significant wave height by a banded table, and that height, the angle q and the displacement
 * together set a loss fraction that is subtracted from the expected speed.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.GFS
{
    public class GenericSpeedReductionFormula
    {
        public double GetActualSpeed(double expectedSpeed, double expectedDisplacement, double windspeed, double q)
        {
            double actualSpeed = expectedSpeed;
            // q arrives in degrees and is used in radians; for example 90 becomes about 1.571.
            q = ((q * Math.PI) / 180);
            // A displacement of zero returns the expected speed unchanged, before any wave height
            // is worked out.
            if (expectedDisplacement == 0) return actualSpeed;


            double ss = expectedSpeed;
            double sr = expectedDisplacement;
            double sw = GetSignificantWaveHeight(windspeed);

            // Equals sw × (0.745 − 0.257 × q); with sw 0.8 and q 0 this is 0.596.
            double Formula1 = ((0.745 * sw) - (0.257 * q) * sw);
            // With sr 10000 this is 1 − 0.0135 = 0.9865.
            double Formula2 = 1.0 - ((0.00000135) * sr);
            // Continuing the example with ss 12: 12 − 0.596 × 0.9865 × 12 ≈ 4.94.
            actualSpeed = ss - (Formula1 * Formula2 * ss);

            return actualSpeed;
        }

        /// <summary>
        /// Converts knots to metres per second, picks the 5 m/s band the speed falls in, and
        /// returns that band's lower height plus one fifth of the gap to the next height; 12 knots
        /// is about 6.17 m/s, band 5 to 10, giving 0.5 + (2.0 − 0.5) / 5 = 0.8.
        /// </summary>
        private double GetSignificantWaveHeight(double windSpeed)
        {
            double knotsToMetresPerSecondRatio = 0.514444d;

            double windSpeedInMetresPerSecond = windSpeed * knotsToMetresPerSecondRatio;

            double lowerBandHeigth = 0;
            double heightDifferenceBetweenBands = 0;
            double significantWaveHeight = 0;

            List<double> lSignificantWaveHeight = new List<double>();
            lSignificantWaveHeight.Add(0.0);
            lSignificantWaveHeight.Add(0.5);
            lSignificantWaveHeight.Add(2.0);
            lSignificantWaveHeight.Add(5.0);
            lSignificantWaveHeight.Add(9.0);
            lSignificantWaveHeight.Add(14.0);

            // Every speed inside a band gives the same height, so calm wind, even 0 or negative,
            // still gives 0.1.
            if (windSpeedInMetresPerSecond < 5.0)
            {

                lowerBandHeigth = lSignificantWaveHeight[0];
                heightDifferenceBetweenBands = (lSignificantWaveHeight[1] - lowerBandHeigth) / 5;
                significantWaveHeight = lowerBandHeigth + heightDifferenceBetweenBands;

            }
            else if (windSpeedInMetresPerSecond >= 5.0 && windSpeedInMetresPerSecond < 10.0)
            {

                lowerBandHeigth = lSignificantWaveHeight[1];
                heightDifferenceBetweenBands = (lSignificantWaveHeight[2] - lowerBandHeigth) / 5;
                significantWaveHeight = lowerBandHeigth + heightDifferenceBetweenBands;

            }
            else if (windSpeedInMetresPerSecond >= 10.0 && windSpeedInMetresPerSecond < 15.0)
            {

                lowerBandHeigth = lSignificantWaveHeight[2];
                heightDifferenceBetweenBands = (lSignificantWaveHeight[3] - lowerBandHeigth) / 5;
                significantWaveHeight = lowerBandHeigth + heightDifferenceBetweenBands;

            }
            else if (windSpeedInMetresPerSecond >= 15.0 && windSpeedInMetresPerSecond < 20.0)
            {

                lowerBandHeigth = lSignificantWaveHeight[3];
                heightDifferenceBetweenBands = (lSignificantWaveHeight[4] - lowerBandHeigth) / 5;
                significantWaveHeight = lowerBandHeigth + heightDifferenceBetweenBands;
            }
            else if (windSpeedInMetresPerSecond >= 20.0 && windSpeedInMetresPerSecond < 25.0)
            {
                lowerBandHeigth = lSignificantWaveHeight[4];
                heightDifferenceBetweenBands = (lSignificantWaveHeight[5] - lowerBandHeigth) / 5;
                significantWaveHeight = lowerBandHeigth + heightDifferenceBetweenBands;
            }
            else
            {
                // Reached from 25 m/s (about 48.6 knots) upward, and also for NaN input, since
                // every comparison above is false.
                significantWaveHeight = lSignificantWaveHeight[5];
            }

            return significantWaveHeight;
        }
    }
}
