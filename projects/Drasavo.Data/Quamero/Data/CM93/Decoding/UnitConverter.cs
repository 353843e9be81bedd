/*
 * Converts coordinates between ACU integers, DSCU values and XY doubles. It uses factors from a
 * data set parameter field and a coordinate unit record, all computed once in the constructor. The
 * point conversions add the origin; the Vector variants leave it out, so they suit offsets between
 * points.
 */
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Fields;

namespace Quamero.Data.CM93.Decoding
{
    public class UnitConverter
    {
        private readonly uint _acuCOMF;
        private readonly double _acuScale;

        private readonly double _dscuXOrigin;
        private readonly double _dscuYOrigin;
        private readonly double _dscuXScale;
        private readonly double _dscuYScale;

        public UnitConverter(DataSetParameterField dspf, DataSetCoordinateUnits dscu)
        {
            _acuCOMF = dspf.CoordinateMultiplicationFactor;
            // Stored as a reciprocal so AcuToXY multiplies, e.g. with a factor of 10000000,
            // 515000000 becomes 51.5.
            _acuScale = 1d / dspf.CoordinateMultiplicationFactor;

            // This should make conversions from DSCU to XY a 1-step thing. 
            // We'll just add the SDHD values to the longitude/latitude here instead of later.
            _dscuXOrigin = _acuScale * (dscu.XOrigin +  dspf.SourceHorizontalDatumShiftLongitude);
            // The origin and the datum shift are both summed in ACU and then scaled, so DscuToXY
            // needs only one multiply-add per axis.
            _dscuYOrigin = _acuScale * (dscu.YOrigin + dspf.SourceHorizontalDatumShiftLatitude);
            // Size of one DSCU step in XY, e.g. width 100 over factor 1000 gives 0.1.
            _dscuXScale = (double)dscu.XWidth / (double)dscu.XMultiplicationFactor;
            _dscuYScale = (double)dscu.YWidth / (double)dscu.YMultiplicationFactor;
        }

        public (double, double) AcuToXY(double ax, double ay)
        {
            double x = ax * _acuScale;
            double y = ay * _acuScale;
            return (x, y);
        }

        public (int, int) XYToACU(double x, double y)
        {
            // The int cast truncates toward zero, so 1.99999999 at a factor of 10000000 gives
            // 19999999.
            int X = (int)(x * _acuCOMF);
            int Y = (int)(y * _acuCOMF);
            return (X, Y);
        }

        /// <summary>
        /// Converts DSCU values to raw XY coordinates.
        /// </summary>
        /// <param name="dx">DSCU X value</param>
        /// <param name="dy">DSCU Y value</param>
        /// <returns>XY coordinates</returns>
        public (double, double) DscuToXY(double dx, double dy)
        {
            double x = _dscuXOrigin + (dx * _dscuXScale);
            double y = _dscuYOrigin + (dy * _dscuYScale);
            return (x, y);
        }

        /// <summary>
        /// No origin term, for differences between two DSCU points.
        /// </summary>
        public (double, double) DscuToXYVector(double dx, double dy)
        {
            double x = dx * _dscuXScale;
            double y = dy * _dscuYScale;
            return (x, y);
        }

        public (int, int) DscuToACU(int dx, int dy)
        {
            // Goes through XY, so truncation happens only once, in XYToACU.
            var (x, y) = DscuToXY(dx, dy);
            return XYToACU(x, y);
        }

        public (int, int) DscuToACUVector(double dx, double dy)
        {
            // Scales straight to ACU without the origin; truncation toward zero applies per axis.
            int x = (int)(dx * _dscuXScale * _acuCOMF);
            int y = (int)(dy * _dscuYScale * _acuCOMF);
            return (x, y);
        }
    }
}
