/*
 * Formats a significant height reading as one newline-terminated line, showing Value unscaled and
 * rounded to whole metres.
 */
using System.Text;

namespace Drasavo.GFS
{
    public class SignficantHeightReading : WeatherReading, IWeatherReading
    {
        public SignficantHeightReading(float latitude, float longintude) : base(latitude, longintude) { }

        public string FormattedValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The "0" format drops the decimals, so a Value of 1.4 shows as "1 m" and 1.6
                // shows as "2 m".
                string result = string.Format("Significant Height (Swell + Wave) {0:0} {1}", Value, "m");
                sb.AppendLine(result);
                return sb.ToString();
            }
        }
    }
}
