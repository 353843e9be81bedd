/*
 * Plain data holders with no logic: CurrentMeasurement groups two doubles with a GeogPosition, and
 * WeatherGraphViewModel carries one row of time-stamped wind, current, pressure and wave values
 * for graphing, with its coordinates kept as strings.
 */
using System;
using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    public class CurrentMeasurement
    {     
        public double Sog { get; set; }
        public double Cog { get; set; }
        public GeogPosition Postion { get; set; }
    }

    /// <summary>
    /// Wrapper class for viewing the graphs in React
    /// </summary>
    public class WeatherGraphViewModel
    {
        public String Lat { get; set; }
        public String Long { get; set; }
        public DateTime UtcTime { get; set; }
        public DateTime LocalTime { get; set; }
        public double WindDirection { get; set; }
        public double WindSpeed { get; set; }
        public double CurrentDirection { get; set; }
        public double CurrentSpeed { get; set; }
        public double Pressure { get; set; }
        public double SignificantWaveHeight { get; set; }
    }
}
