namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Wraps all vector annotations 
    /// E.g Emergency Wheelover / Head and tide / Turn predictor etc
    /// </summary>
    public interface IVesselVector
    {
        /// <summary>
        /// COG or RCOG etc
        /// </summary>
        double Course { get; set; }

        /// <summary>
        /// Course type
        /// </summary>
        string CourseType { get; set; }

        /// <summary>
        /// SOG or RSOG etc
        /// </summary>
        double Speed { get; set; }

        /// <summary>
        /// speed type
        /// </summary>
        string SpeedType { get; set; }

        /// <summary>
        /// The Colour of the vecotr for conning purposes
        /// </summary>
        TrafficLight TrafficLight { get; set; }

        /// <summary>
        /// Course as a formatted string
        /// </summary>
        string CourseFormatted
        {
            // Read-only formatted text for the course.
            get;
        }
    }
}
