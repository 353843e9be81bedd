using System;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Defines useful magic numbers in relation to ENC product purpose and scale.
    /// </summary>
    public class UsageBandInfo
    {
        public static class Max
        {
            public const double Berthing = 4000d;
            public const double Harbour = 25000d;
            public const double Approach = 90000d;
            public const double Coastal = 200000d;
            public const double General = 350000d;
            public const double Overview = 6000000d;

            public const double NonENC = 15000000d;
        }

        public static class Min
        {
            public const double Berthing = 0d;
            public const double Harbour = 4000d;
            public const double Approach = 25000d;
            public const double Coastal = 90000d;
            public const double General = 200000d;
            public const double Overview = 350000d;

            public const double NonENC = 6000000d;
        }

        /// <summary>
        /// Scale boundaries ordered from smallest scale (largest denominator) to largest; band
        /// values index into this array, min at band-1 and max at band.
        /// </summary>
        private static double[] limits = new double[] { Max.Overview, Max.General, Max.Coastal, Max.Approach, Max.Harbour, Max.Berthing, Min.Berthing };

        /// <summary>
        /// The smallest scale in whole numbers applicable to a usage band.
        /// </summary>
        /// <param name="band"></param>
        /// <returns></returns>
        public static double MinScale(UsageBand band)
        {
            switch (band)
            {
                case UsageBand.Overview:
                case UsageBand.General:
                case UsageBand.Coastal:
                case UsageBand.Approach:
                case UsageBand.Harbor:
                case UsageBand.Berthing:
                    // Example: Coastal is band 3, so its min is limits[2] = 200000 and its max is
                    // limits[3] = 90000.
                    return limits[(int)band - 1];

                case UsageBand.RESERVED4:
                case UsageBand.RADAR:
                    return 6000000;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// The largest scale in whole numbers applicable to a usage band.
        /// </summary>
        /// <param name="band"></param>
        /// <returns></returns>
        public static double MaxScale(UsageBand band)
        {
            switch (band)
            {
                case UsageBand.Overview:
                case UsageBand.General:
                case UsageBand.Coastal:
                case UsageBand.Approach:
                case UsageBand.Harbor:
                case UsageBand.Berthing:
                    return limits[(int)band];

                case UsageBand.RESERVED4:
                case UsageBand.RADAR:
                    return 15000000d;

                default:
                    return double.MaxValue;
            }
        }

        /// <summary>
        /// The usage band most applicable to a given scale.
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static UsageBand FromScale(double scale)
        {
            // Returns the band at the first boundary the scale reaches. Example: 150000 first
            // satisfies >= at limits[2] = 90000, giving band 2.
            for (int i = 0; i < limits.Length; i++)
            {
                if (scale >= limits[i])
                {
                    return (UsageBand)i;
                }
            }
            // Only a negative scale (or NaN) gets past the final zero boundary.
            throw new ArgumentOutOfRangeException("scale", scale, "Scale must be >= 0");
        }
    }
}
