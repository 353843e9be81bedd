/*
 * Formats a temperature reading as one newline-terminated line, subtracting 273 from Value and
 * rounding the result to whole degrees Celsius.
 */
using System.Text;

namespace Drasavo.GFS
{
    public class TemperatureReading : WeatherReading, IWeatherReading
    {
        public TemperatureReading(float latitude, float longintude) : base(latitude, longintude) { }

        public string FormattedValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Example: Value 293.4 becomes 20.4 after the subtraction, which shows as
                // "Temperature  20 ° C".
                string result = string.Format("Temperature  {0:0} {1}", Value - 273d, "° C");
                sb.AppendLine(result);
                return sb.ToString();
            }
        }
    }
}
