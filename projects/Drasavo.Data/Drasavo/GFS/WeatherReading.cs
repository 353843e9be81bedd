using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    /// <summary>
    /// A weather value at a position: the base of the rain, pressure, temperature, swell and wind
    /// readings, and the sample that ReadingsInterpolator hands on.
    /// </summary>
    public class WeatherReading
    {
        public WeatherReading(float latitude, float longitude)
        {
            GeogPosition = new GeogPosition(latitude, longitude, true);
        }

        // --- reading

        /// <summary>
        /// Position the reading applies to.
        /// </summary>
        public GeogPosition GeogPosition { get; }

        /// <summary>
        /// The value in the units of the GRIB field it was read from.
        /// </summary>
        public double Value { get; set; }
    }
}
