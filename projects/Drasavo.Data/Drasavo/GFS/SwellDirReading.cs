/*
 * Formats a swell direction reading as one newline-terminated line, showing Value unscaled and
 * rounded to whole degrees true.
 */
using System.Text;

namespace Drasavo.GFS
{
    public class SwellDirReading : WeatherReading, IWeatherReading
    {
        public SwellDirReading(float latitude, float longintude) : base(latitude, longintude) { }

        public string FormattedValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Example: Value 247.6 gives "Direction of Swell  248 ° T".
                string result = string.Format("Direction of Swell  {0:0} {1}", Value, "° T");
                sb.AppendLine(result);
                return sb.ToString();
            }
        }
    }
}
