/*
 * Models a longitude wrap between a west and an east limit, by default ±180, and classifies a move
 * between two values as a date-line crossing when they lie on opposite sides of the middle and are
 * more than half the range apart.
 */
using System;

namespace Drasavo.Data.Navigation
{
    public class Dateline
    {
        /// <summary>
        /// The constructor throws when east is below west; equal limits give a zero range.
        /// </summary>
        public Dateline(double westLimit = -180.0, double eastLimit = 180.0)
        {
            if (eastLimit < westLimit)
            {
                throw new ArgumentOutOfRangeException("eastLimit", eastLimit, "Must be greater than westLimit");
            }
            westLine = westLimit;
            eastLine = eastLimit;
            range = eastLimit - westLimit;
            midRange = 0.5 * (eastLimit + westLimit);
            halfRange = 0.5 * range;
        }

        public double WesternLimit
        {
            get { return westLine; }
        }

        public double EasternLimit
        {
            get { return eastLine; }
        }

        public double Range
        {
            get { return range; }
        }

        public double MidRange
        {
            get { return midRange; }
        }

        /// <summary>
        /// Values on the same side of MidRange never cross. With the defaults, 170 to −170 differ
        /// by 340, which exceeds 180, so the result is EastToWest; 10 to −10 gives None.
        /// </summary>
        public DatelineCrossing NumericalCrossing(double from, double to)
        {
            if (from < midRange && to < midRange)
            {
                return DatelineCrossing.None;
            }
            if (from > midRange && to > midRange)
            {
                return DatelineCrossing.None;
            }

            // A value exactly at MidRange is treated as lying on the east side.
            var rc = DatelineCrossing.None;
            if (from >= midRange)
            {
                if (from - to > halfRange)
                {
                    rc = DatelineCrossing.EastToWest;
                }
            }
            else
            {
                if (to - from > halfRange)
                {
                    rc = DatelineCrossing.WestToEast;
                }
            }
            return rc;
        }

        private double ShortestDistance(double from, double to)
        {
            from = Normalise(from);
            to = Normalise(to);
            double d = from - to;
            if (d > halfRange)
            {
                return range - d;
            }
            if (d < -halfRange)
            {
                return -(range + d);
            }
            return Math.Abs(d);
        }

        private double Normalise(double value)
        {
            while (value > range)
            {
                value -= range;
            }
            while (value < range)
            {
                value += range;
            }
            return value;
        }

        private double westLine;
        private double eastLine;
        private double range;
        private double midRange;
        private double halfRange;
    }

}
