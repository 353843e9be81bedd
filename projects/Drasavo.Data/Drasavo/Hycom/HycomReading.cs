/*
 * Holds one current reading at a grid point: its position, plus the direction and speed that
 * HycomDataSet.GetReadings fills in degrees and knots, with a two-line text form.
 */
using System.Text;

namespace Drasavo.Hycom
{
    public class HycomReading : Drasavo.GFS.IWeatherReading
    {
        #region Constructor
        public HycomReading(float latitude, float longitude)
        {
            GeogPosition = new Drasavo.Data.Navigation.GeogPosition(latitude, longitude, true);
        }
        #endregion

        #region Properties
        public Drasavo.Data.Navigation.GeogPosition GeogPosition { get; }

        public double Direction;
        public double Speed;

        public string FormattedValue
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                string content;

                // Directions of 0 or below get 360 added, so 0 prints as 360.0; both values show
                // one decimal place.
                content = string.Format("Current Direction {0:0.0} {1}", Direction > 0 ? Direction : (Direction + 360), "°T");
                sb.AppendLine(content);
                content = string.Format("Current Speed {0:0.0} {1}", Speed, "kn");
                sb.AppendLine(content);

                return sb.ToString();
            }
        }
        #endregion
    }
}
