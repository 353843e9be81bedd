/*
 * One vessel track point, stored as floats.
 */
using System;

namespace Drasavo.IO.NMEA.DataModel
{
    public interface ITrackHistory
    {
        float CoG { get; set; }
        float Latitude { get; set; }
        DateTime Log_Time { get; set; }
        /// <summary>
        /// A float between 128 and 256 has steps of 2^-16, about 0.000015 degrees, roughly 1.7 m at
        /// the equator.
        /// </summary>
        float Longitude { get; set; }
        float SoG { get; set; }
        DateTime Time_Stamp { get; set; }
        string Vessel_ID { get; set; }
        String Source { get; set; }
    }
}
