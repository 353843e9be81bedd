/*
 * Estimates a ship's speed in wind and waves using the Kwon 2008 model named in the summaries.
 * GetActualSpeed multiplies three factors into a percentage speed loss and takes it off the
 * expected speed: a direction factor from GetCb, a speed factor from GetCu and a hull-form factor
 * from GetCForm. Each factor first turns wind speed into a Beaufort number or ship speed into a
 * Froude number, then picks or interpolates entries from small formula tables indexed by encounter
 * angle or block coefficient band. The three constructor values never change afterwards and no
 * method keeps state, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    /// <summary>
    /// Refer to  https://www.sname.org/HigherLogic/System/DownloadDocumentFile.ashx?DocumentFileKey=4632f698-a890-40b6-995f-d75273c5d80d
    /// </summary>
    public class Kwon2008
    {
        /// <summary>
        /// Displacement reaches only GetCForm through its two-thirds power, Length reaches only the
        /// Froude number in GetCu, and CbCoef chooses the coefficient band in the form, speed and
        /// clipping steps; the setters are private, so these stay fixed for the object's life.
        /// </summary>
        public Kwon2008(double displacement, double length, double cbCoef)
        {
            Displacement = displacement;
            Length = length;
            CbCoef = cbCoef;
        }

        public double GetActualSpeed(double expectedSpeed, double windSpeed, double encounterAngle, bool isUnderBallast)
        {
            double cb = GetCb(windSpeed, encounterAngle);
            double cu = GetCu(CbCoef, expectedSpeed, isUnderBallast);
            double cform = GetCForm(windSpeed, true);

            // k is a percentage; for an expected 12 knots and k = 5 the result is 12 - 0.05 * 12 =
            // 11.4. GetCForm is always called with loaded = true here, so isUnderBallast reaches
            // only the speed factor.
            var k = cb * cu * cform;
            var newSpeedInKnots = expectedSpeed - k / 100d * expectedSpeed;
            // Any wind above 46 replaces the estimate with -1, so callers must treat a negative
            // result as no speed rather than as a value.
            if(windSpeed > 46) //Above 8 Noise values tend to be generated, so clip us
            {
                newSpeedInKnots = -1;
            }
            return newSpeedInKnots;
        }

        /// <summary>
        /// Calculate the Cform for the platoform using the Kwon methodology. Defaulted to loaded at the moment
        /// </summary>
        /// <param name="windSpeed"></param>
        /// <returns></returns>
        public double GetCForm(double windSpeed, bool loaded = true)
        {
            // A CbCoef of 0.55 or less matches none of the bands below and keeps this starting
            // value of 2.
            double retVal = 2;
            double b = GetBeufortNumber(windSpeed);

            var ccoef = 0.6666666666666666;
            // Displacement to the power 2/3; for example a displacement of 27000 gives 900.
            double _3_3rd_root = Math.Pow(Displacement, ccoef);


            if (0.55 < CbCoef && CbCoef <= 0.7)
                retVal = 0.7 * b + Math.Pow(b, 6.5) / (22 * _3_3rd_root);

            else if (0.7 < CbCoef && CbCoef < 0.75)
            {
                // Both curves are computed so the band can be blended; for two positive values
                // GetDiff is simply the second minus the first.
                double ftZeroPointSeven = 0.7 * b + Math.Pow(b, 6.5) / (22 * _3_3rd_root);
                double ftZeroPointFive = 0.5 * b + Math.Pow(b, 6.5) / (2.7 * _3_3rd_root);
                var diff = GetDiff(ftZeroPointSeven, ftZeroPointFive);
                // The weight is (CbCoef - 0.7) / 0.05, so it runs from 0 to 1 across this band
                // and the result moves from the 0.7 curve toward the 0.75 curve.
                var ccoefCalc = (CbCoef - 0.7) / 0.05;
                // With b = 5 and a displacement of 27000 the two curves give about 5.26 and 16.88,
                // so a CbCoef of 0.72 (weight 0.4) yields about 5.26 + 11.61 * 0.4 = 9.91.
                retVal = ftZeroPointSeven + diff * ccoefCalc;
            }

            else if (CbCoef >= 0.75)
            {
                // This is the only place loaded is read: the linear term uses 0.5 when loaded and
                // 0.7 otherwise, with the same 2.7 divisor.
                if (loaded)
                    retVal = 0.5 * b + Math.Pow(b, 6.5) / (2.7 * _3_3rd_root);
                else
                    retVal = 0.7 * b + Math.Pow(b, 6.5) / (2.7 * _3_3rd_root);
            }

            return retVal;
        }


        /// <summary>
        /// Calculate the Cb factor, using the Kwon met-ocean model
        /// </summary>
        /// <param name="windSpeed"></param>
        /// <param name="encounterAngle"></param>
        /// <returns></returns>
        public double GetCb(double windSpeed, double encounterAngle)
        {
            double d1 = 0;
            double d2 = 0;
            double localDiff = 0;
            double anglePortion = 0;

            double returnValue = 0;
            double bNum = GetBeufortNumber(windSpeed);

            // The four list entries are the factor at 0, 30, 60 and 150 degrees; each branch below
            // interpolates linearly between two neighbouring entries.
            var cbList = GetCBList(windSpeed);

            // Sort encounter angle

            if (encounterAngle < 30)
            {
                d1 = cbList[0];
                d2 = cbList[1];
                localDiff = d1 - d2;
                // A negative angle also takes this branch, giving a negative portion and a value
                // above cbList[0].
                anglePortion = encounterAngle / 30;
                returnValue = d1 - localDiff * anglePortion;
            }
            else if (encounterAngle >= 30 && encounterAngle < 60)
            {
                d1 = cbList[1];
                d2 = cbList[2];
                localDiff = d1 - d2;
                // Example: wind 20 gives b = 5 and entries 1, 0.835, 0.42, 0.065; an angle of 45
                // gives a portion of 0.5 and 0.835 - 0.415 * 0.5 = 0.6275.
                anglePortion = (encounterAngle - 30) / 30;
                returnValue = d1 - localDiff * anglePortion;
            }
            else if (encounterAngle >= 60 && encounterAngle < 150)
            {
                d1 = cbList[2];
                d2 = cbList[3];
                localDiff = d1 - d2;
                anglePortion = (encounterAngle - 60) / 90;
                returnValue = d1 - localDiff * anglePortion;
            }
            else if (encounterAngle >= 150 && encounterAngle <= 180)
            {
                // From 150 to 180 degrees the factor is flat; angles above 180 match no branch and
                // return 0.
                returnValue = cbList[3];
            }

            return returnValue;
        }





        /// <summary>
        /// Get the Cu value for the met ocean model
        /// </summary>
        /// <param name="cbCoef"></param>
        /// <param name="vesselSpeed"></param>
        /// <param name="isUnderBallast"></param>
        /// <returns></returns>
        public double GetCu(double cbCoef, double vesselSpeed, bool isUnderBallast)
        {
            double d1 = 0;
            double d2 = 0;
            double localDiff = 0;
            double cbCoefAdjustment = 0;

            double returnValue = 0;

            // Speed is capped for the fuller hull bands before the Froude number is formed, so the
            // table is not evaluated above those caps.
            vesselSpeed = ClipSpeed(cbCoef, vesselSpeed, isUnderBallast);

            // The seven entries correspond to coefficients 0.55, 0.6, 0.65, 0.7, 0.75, 0.8 and
            // 0.85; each band below blends the two entries around the coefficient.
            var cbList = GetCuList(vesselSpeed, Length, isUnderBallast);

            // This test and several weights read the CbCoef property while the range tests read
            // the parameter; GetActualSpeed passes CbCoef, so both agree on that path.
            if (CbCoef < 0.55)
            {
                returnValue = cbList[0];
            }
            else if (cbCoef >= 0.55 && cbCoef < 0.6)
            {
                d1 = cbList[0];
                d2 = cbList[1];
                localDiff = d2 - d1;
                // The weight is (coef - band start) / 0.05, so it runs from 0 to 1 and the result
                // moves from the lower table entry toward the next one.
                cbCoefAdjustment = (CbCoef - 0.55) / 0.05;
                returnValue = d1 + localDiff * cbCoefAdjustment;
            }
            else if (cbCoef >= 0.6 && cbCoef < 0.65)
            {
                d1 = cbList[1];
                d2 = cbList[2];
                localDiff = d2 - d1;
                cbCoefAdjustment = (CbCoef - 0.6) / 0.05;
                returnValue = d1 + localDiff * cbCoefAdjustment;
            }
            else if (cbCoef >= 0.65 && cbCoef < 0.7)
            {
                d1 = cbList[2];
                d2 = cbList[3];
                // GetDiff stands in for plain subtraction here; for entries of the same sign it
                // gives the same d2 - d1.
                localDiff = GetDiff(d1, d2);
                cbCoefAdjustment = (cbCoef - 0.65) / 0.05;
                returnValue = d1 + localDiff * cbCoefAdjustment;
            }
            else if (cbCoef >= 0.7 && cbCoef < 0.75)
            {
                d1 = cbList[3];
                d2 = cbList[4];
                localDiff = GetDiff(d1, d2);
                cbCoefAdjustment = (cbCoef - 0.7) / 0.05;
                returnValue = d1 + localDiff * cbCoefAdjustment;
            }
            else if (cbCoef >= 0.75 && cbCoef < 0.8)
            {
                d1 = cbList[4];
                d2 = cbList[5];
                localDiff = GetDiff(d1, d2);
                cbCoefAdjustment = (cbCoef - 0.75) / 0.05;
                returnValue = d1 + localDiff * cbCoefAdjustment;
            }
            else if (cbCoef >= 0.8 && cbCoef < 0.85)
            {
                d1 = cbList[5];
                d2 = cbList[6];
                localDiff = GetDiff(d1, d2);
                cbCoefAdjustment = (CbCoef - 0.8) * 0.05;
                returnValue = d1;
            }
            else if (cbCoef >= 0.85)
            {
                // Coefficients of 0.85 and above take the last entry without blending.
                returnValue = cbList[6];
            }

            return returnValue;
        }

        /// <summary>
        /// Clip the speeds according to the KWON 2008 met ocean model
        /// </summary>
        /// <param name="cbCoef"></param>
        /// <param name="vesselSpeed"></param>
        /// <param name="isUnderBallast"></param>
        /// <returns></returns>
        private double ClipSpeed(double cbCoef, double vesselSpeed, bool isUnderBallast)
        {
            // Below 0.7 speed is never capped; caps are 23 or 25 for 0.7 to 0.75, 14 or 15 for
            // 0.75 to 0.8, and 12 or 13 above 0.8 (ballast or loaded), so 18 knots loaded at 0.77
            // becomes 15, while a coefficient of exactly 0.8 matches no band and passes unchanged.
            if (cbCoef >= 0.7 && cbCoef < 0.75)
            {
                if (isUnderBallast)
                {
                    if (vesselSpeed > 23)
                        vesselSpeed = 23;
                }
                else
                {
                    if (vesselSpeed > 25)
                        vesselSpeed = 25;
                }
            }
            else if (cbCoef >= 0.75 && cbCoef < 0.8)
            {
                if (isUnderBallast)
                {
                    if (vesselSpeed > 14)
                        vesselSpeed = 14;
                }
                else
                {
                    if (vesselSpeed > 15)
                        vesselSpeed = 15;
                }
            }
            else if (cbCoef > 0.8)
            {
                if (isUnderBallast)
                {
                    if (vesselSpeed > 12)
                        vesselSpeed = 12;
                }
                else
                {
                    if (vesselSpeed > 13)
                        vesselSpeed = 13;
                }
            }

            return vesselSpeed;
        }


        /// <summary>
        /// Get the Cb List based on Met Ocean Model
        /// </summary>
        /// <param name="windSpeed"></param>
        /// <returns></returns>
        private List<double> GetCBList(double windSpeed)
        {
            double b = GetBeufortNumber(windSpeed);
            // The first entry is fixed at 1; each other entry is a downward parabola in the
            // Beaufort number, halved, peaking at b = 4, 6 and 8 respectively, e.g. b = 4 makes
            // the second entry 1.7 / 2 = 0.85.
            return new List<double> {
                1,
                (1.7 - (0.03 * ((b - 4) * (b - 4)))) /2,
                (0.9 - (0.06 * ((b - 6) * (b - 6)))) /2 ,
                (0.4 - (0.03 * ((b - 8) * (b - 8)))) /2,
            };
        }



        /// <summary>
        /// When either value is exactly zero no branch matches and the result is 0; for values of
        /// the same sign, or a positive d1 with a negative d2, the result is d2 - d1.
        /// </summary>
        private double GetDiff(double d1, double d2)
        {
            double retValue = 0;
            if (d1 > 0 && d2 > 0)
            {
                retValue = d2 - d1;
            }
            else if (d1 < 0 && d2 < 0)
            {
                retValue = d2 - d1;
            }
            else if (d1 > 0 && d2 < 0)
            {
                retValue = d2 - d1;
            }
            else if (d1 < 0 && d2 > 0)
            {
                retValue = d2 + d1;
            }
            return retValue;
        }


        /// <summary>
        /// Get the Cu list based on the IMO met ocean model
        /// </summary>
        /// <param name="vesselSpeed"></param>
        /// <param name="lol"></param>
        /// <param name="isUnderBallaat"></param>
        /// <returns></returns>
        public List<double> GetCuList(double vesselSpeed, double lol, bool isUnderBallaat)
        {
            double froude = GetFroudeNumber(vesselSpeed, lol);
            double froudeNumberSquared = froude * froude;


            var cuList = new List<double>();

            // The first four entries do not depend on loading; the last three differ between
            // ballast and loaded, and only the final one adds rather than subtracts the squared
            // term.
            cuList.Add((1.7 - (1.4 * froude) - (7.4 * froudeNumberSquared)));
            cuList.Add((2.2 - (2.5 * froude) - (9.7 * froudeNumberSquared)));
            cuList.Add((2.6 - (3.7 * froude) - (11.6 * froudeNumberSquared)));
            cuList.Add((3.1 - (5.3 * froude) - (12.4 * froudeNumberSquared)));

            if (isUnderBallaat)
            {
                cuList.Add((2.6 - (12.5 * froude) - (13.5 * froudeNumberSquared)));
                cuList.Add((3 - (16.3 * froude) - (21.6 * froudeNumberSquared)));
                cuList.Add((3.4 - (20.9 * froude) + (31.8 * froudeNumberSquared)));
            }
            else
            {
                cuList.Add((2.4 - (10.6 * froude) - (9.5 * froudeNumberSquared)));
                cuList.Add((2.6 - (13.1 * froude) - (15.1 * froudeNumberSquared)));
                cuList.Add((3.1 - (18.7 * froude) + (28.0 * froudeNumberSquared)));
            }
            return cuList;
        }


        public double GetFroudeNumber(double vesselSpeed, double length)
        {
            // The constant folds the knot-to-m/s factor and the square root of g into Fn = V /
            // sqrt(g L), so speed is in knots and length in metres; 15 knots on 225 m gives 0.1642
            // * 15 / 15 = 0.1642.
            double fn = 0.1642 * (vesselSpeed / Math.Sqrt(length));
            return fn;
        }


      

        /// <summary>
        /// Bands follow the knot Beaufort scale with inclusive upper bounds, so 20 gives 5 and
        /// negative speeds give 0; exactly 56 is caught by the 10 band first, so 11 is only reached
        /// above 56.
        /// </summary>
        private double GetBeufortNumber(double windSpeed)
        {
            double retValue = 0;

            if (windSpeed < 1)
                retValue = 0;
            else if (windSpeed >= 1 && windSpeed <= 4)
                retValue = 1;
            else if (windSpeed > 4 && windSpeed <= 7)
                retValue = 2;
            else if (windSpeed > 7 && windSpeed <= 11)
                retValue = 3;
            else if (windSpeed > 11 && windSpeed <= 17)
                retValue = 4;
            else if (windSpeed > 17 && windSpeed <= 22)
                retValue = 5;
            else if (windSpeed > 22 && windSpeed <= 28)
                retValue = 6;
            else if (windSpeed > 28 && windSpeed <= 34)
                retValue = 7;
            else if (windSpeed > 34 && windSpeed <= 41)
                retValue = 8;
            else if (windSpeed > 41 && windSpeed <= 48)
                retValue = 9;
            else if (windSpeed > 48 && windSpeed <= 56)
                retValue = 10;
            else if (windSpeed >= 56 && windSpeed <= 64)
                retValue = 11;
            else if (windSpeed > 64)
                retValue = 12;

            return retValue;
        }



        public double Displacement { get; private set; }
        public double Length { get; private set; }
        public double CbCoef { get; private set; }
    }
}
