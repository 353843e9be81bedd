/*
 * Formats a rain reading as one newline-terminated line, scaling Value by 100000 and rounding the
 * result to whole millimetres.
 */
using System.Text;

namespace Drasavo.GFS
{
    public class RainReading : WeatherReading, IWeatherReading
    {
        public RainReading(float latitude, float longintude) : base(latitude, longintude) { }

        public string FormattedValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Example: Value 0.00002 gives "Depth  2 mm", and a positive Value under 0.000005
                // shows as 0.
                string result = string.Format("Depth  {0:0} {1}", Value * 100000d, "mm");
                sb.AppendLine(result);
                return sb.ToString();
            }
        }
    }
}
