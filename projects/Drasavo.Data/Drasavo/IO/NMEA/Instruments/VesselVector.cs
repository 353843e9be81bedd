/*
 * Holds a vessel's course and speed with their type strings, and renders the course as fixed-width
 * text.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public class VesselVector : IVesselVector
    {
        public double Course { get; set; }
        public string CourseType { get; set; }
        public double Speed { get; set; }
        public string SpeedType { get; set; }
        public TrafficLight TrafficLight { get; set; }
        /// <summary>
        /// Course 45 renders as 045.0°, followed by CourseType.
        /// </summary>
        public string CourseFormatted { get { return string.Format("{0:000.0}°{1}", Course, CourseType); ; } }
    }
}
