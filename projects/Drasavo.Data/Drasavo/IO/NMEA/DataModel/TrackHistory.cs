/*
 * Holds one logged track point for ITrackHistory, with vessel, position, course, speed, source and
 * timestamps.
 */
using Drasavo.Data.Navigation;
using System;

namespace Drasavo.IO.NMEA.DataModel
{
    public class TrackHistory : ITrackHistory
    {
        #region ITrackHistory Members

        public string Vessel_ID { get; set; } 
        public float Latitude { get; set; } 
        public float Longitude { get; set; } 
        public float CoG { get; set; } 
        public float SoG { get; set; } 
        public DateTime Time_Stamp { get; set; } 
        public DateTime Log_Time { get; set; } 
        public string Source { get; set; } 

        #endregion

        /// <summary>
        /// Builds a new GeogPosition from the stored float latitude and longitude on each read.
        /// </summary>
        public GeogPosition Position
        {
            get
            {
                return new GeogPosition(Latitude, Longitude, true);
            }
        }
    }
}
