/*
 * Checks Kwon2008 speed loss for a 50,000 t, 225 m hull, using the worked constants in the field
 * comment. Between table hull coefficients, Cform and Cu must blend linearly. Wind above 46 must
 * give -1.
 */
using Drasavo.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part020
{
    public class Kwon2008Tests
    {
        // 50,000 t, 225 m, Cb 0.6, 15 kn loaded, 20 kn wind (Beaufort 5):
        // Cform = 0.7 b + b^6.5 / (22 D^(2/3)) = 4.670, Fn = 0.1642, Cu = 2.2 - 2.5 Fn - 9.7 Fn^2 = 1.528
        private readonly Kwon2008 kwon = new Kwon2008(50000, 225, 0.6);

        [Theory]
        [InlineData(0, 13.9296)]    // head sea, Cb = 1: k = 7.14 %
        [InlineData(180, 14.9304)]  // following sea, Cb = (0.4 - 0.03 (b - 8)^2) / 2 = 0.065
        public void GetActualSpeed_ReducesBySpeedLossOfEncounterAngle(double angle, double expected)
        {
            // The loss is Cu × Cform = 1.528 × 4.670 = 7.136 % times the direction factor. Head
            // sea: 15 × (1 − 0.07136) = 13.9296. Following sea: 7.136 × 0.065 = 0.464 %, so 15 ×
            // 0.99536 = 14.9304, compared to three places.
            Assert.Equal(expected, kwon.GetActualSpeed(15, 20, angle, false), 3);
        }

        [Fact]
        public void CformAndCu_BetweenTableHullCoefficients_LieHalfwayBetweenTheirCurves()
        {
            double Cform(double cb) => new Kwon2008(50000, 225, cb).GetCForm(20);
            double Cu(double cb) => new Kwon2008(50000, 225, cb).GetCu(cb, 15, false);

            // 0.725 lies midway between the table values 0.7 and 0.75, so a linear blend must give
            // the mean of their curves to six places; Cu at 0.575 between 0.55 and 0.6 likewise.
            Assert.Equal((Cform(0.7) + Cform(0.75)) / 2, Cform(0.725), 6);
            Assert.Equal((Cu(0.55) + Cu(0.6)) / 2, Cu(0.575), 6);
        }

        [Fact]
        public void GetActualSpeed_WindAbove46_GivesNoUsableSpeed()
        {
            // 47 is the first whole wind value past 46; -1 stands for no usable speed instead of a
            // reduced one.
            Assert.Equal(-1, kwon.GetActualSpeed(15, 47, 0, false));
        }
    }
}
