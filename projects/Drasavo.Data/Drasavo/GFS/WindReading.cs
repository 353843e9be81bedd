using System.Text;

namespace Drasavo.GFS
{
    /// <summary>
    /// Wind at a position: the direction it blows from (degrees true) and its speed (knots).
    /// </summary>
    public class WindReading : WeatherReading, IWeatherReading
    {
        public WindReading(float latitude, float longitude) : base(latitude, longitude) { }

        public double Direction { get; set; }

        public double Speed { get; set; }

        public string FormattedValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                string result = string.Format("Wind  {0:0} {1}  {2:0.0} {3}", Direction, "° T", Speed, "kn");
                sb.AppendLine(result);
                return sb.ToString();
            }
        }
    }
}
