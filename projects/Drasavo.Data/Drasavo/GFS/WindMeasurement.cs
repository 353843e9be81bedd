/*
 * Holds a wind vector as U and V components and derives from it a speed, a cached direction, the
 * angle the wind makes with a course, and a time weight for a leg whose speed comes from the
 * Kwon2008 model.
 */
using Drasavo.Data.Navigation;
using System;

namespace Drasavo.GFS
{
    public class WindMeasurement
    {

        private double uWind;
        private double vWind;
        public double UWind
        {
            get { return uWind; }
            set { uWind = value; direction = -1; }
        }
        public double VWind
        {
            get { return vWind; }
            set { vWind = value; direction = -1; }
        }
        private double direction = -1;

        public double WindSpeed
        {
            get
            {
                // Vector magnitude scaled by 1.94384449, the metres-per-second to knots factor;
                // for example, U = 3 and V = 4 give 5 × 1.94384449 ≈ 9.72.
                return Math.Sqrt(UWind * UWind + VWind * VWind) * 1.94384449d;
            }
        }



        public double WindDirection
        {
            get
            {
                // -1 marks not yet computed; the value is cached until UWind or VWind is set
                // again.
                if (direction == -1)
                {
                    // Atan2(U, V) is measured from the V axis toward the U axis and converted to
                    // degrees. For example, U = 0, V = -5 gives 180, and U = -5, V = 0 gives -90,
                    // which becomes 270.
                    direction = 57.29578d * Math.Atan2(UWind, VWind);
                    if (direction < 0)
                    {
                        direction = direction + 360;
                    }
                }
                return direction;
            }
        }

        /// <summary>
        /// Turns the direction by 180, takes the absolute difference from course co and folds it
        /// into 0 to 180. For example, direction 90 becomes 270, and with co = 30 the difference
        /// 240 folds to 120.
        /// </summary>
        public double GetEncounterAngle(double co)
        {
            double relativeWindDirection = +WindDirection + 180d;
            if (relativeWindDirection > 360d)
                relativeWindDirection = relativeWindDirection - 360d;
            if (relativeWindDirection < 0)
                relativeWindDirection = relativeWindDirection + 360d;
            double degreesDifference = 0;
            if (relativeWindDirection > co)
            {
                degreesDifference = relativeWindDirection - co;
            }
            else
            {
                degreesDifference = co - relativeWindDirection;
            }
            if (degreesDifference > 180)
            {
                degreesDifference = 360 - degreesDifference;
            }
            return degreesDifference;
        }

        public double GetOptimisationWeight(GeogPosition pta, GeogPosition ptb, double exepectedLegSpeed, double expectedDisplacement, double length, double cbCoef, bool isUnderBallast)
        {
            var currentCoa = pta.RLCourseTo(ptb);
            double degreesDifference = GetEncounterAngle(currentCoa);
            var kwon2008 = new Kwon2008(expectedDisplacement, length, cbCoef);
            var actualSpeed = kwon2008.GetActualSpeed(exepectedLegSpeed, this.WindSpeed, degreesDifference, isUnderBallast);
            // A negative or NaN model speed falls back to the expected speed. A zero speed is
            // kept, which makes the result infinite.
            if (actualSpeed < 0 || double.IsNaN(actualSpeed))
            {
                actualSpeed = exepectedLegSpeed;
            }
            // The distance from RLDistTo divided by the speed, so slower legs weigh more.
            return pta.RLDistTo(ptb) / actualSpeed;
        }

    }
}
