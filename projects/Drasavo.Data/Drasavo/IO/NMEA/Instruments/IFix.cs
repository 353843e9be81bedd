using System;

using Drasavo.Data.Navigation;
using Drasavo.Data;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Interface representing an Gps Fix
    /// </summary>
    public interface IFix : ISensorReading
    {
        /// <summary>
        /// Position of fix
        /// </summary>
        GeogPosition GeogPosition { get; set; }

        /// <summary>
        /// Timestamp of postion fix
        /// </summary>
        DateTime TimeStamp { get; set; }

        /// <summary>
        /// Source of gps fix. GGA, GLL or RMC
        /// </summary>
        string FixSource { get; set; }

        /// <summary>
        /// 0='Invalid'
        /// 1='Valid'
        /// </summary>
        string RecieverStatus { get; set; }

        /// <summary>
        /// GGA Only
        /// 0='NotAvailable'; 
        /// 1='GPSFix'; 
        /// 2='DifferentialGPSFix'
        /// </summary>
        string FixQuality { get; set; }

        /// <summary>
        /// GLL/RMC Only ?
        /// NotValid, Safe, Caution, Unsafe, NavigationBypass, Winks, StatusOmitted
        /// </summary>
        string NavigationalStatus { get; set; }

        /// <summary>
        /// GGA Only ?
        /// </summary>
        string Mode { get; set; }

        /// <summary>
        /// The onboard traffic light representing the signal quality
        /// </summary>
        TrafficLight TrafficLight { get; set; }

        /// <summary>
        /// Get iinstance of GeogPosition moved to the stnandrd hull shifter position
        /// </summary>
        /// <param name="heading">Vessel heading in degrees</param>
        /// <param name="offsetX">X axis offset from antenna to bow</param>
        /// <param name="offsetY">Y axis offset from antenna to port</param>
        /// <returns>GeogPosition</returns>
        GeogPosition GetShiftedPosition(double heading, double offsetX, double offsetY);
    }
}
