/*
 * Formats a pressure reading for display: FormattedValue divides the inherited Value by 100,
 * rounds it to whole millibars and returns one newline-terminated line.
 */
using System.Text;

namespace Drasavo.GFS
{
    public class PressureReading : WeatherReading, IWeatherReading
    {
        public PressureReading(float latitude, float longintude) : base(latitude, longintude) { }

        public string FormattedValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Example: Value 101325 becomes 1013.25, which the "0" format rounds to give
                // "Pressure  1013 mb".
                string result = string.Format("Pressure  {0:0} {1}", Value / 100d, "mb");
                sb.AppendLine(result);
                return sb.ToString();
            }
        }
    }
}
