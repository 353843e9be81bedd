/*
 * Adds track made good, speed in km and text forms; the knots and km speeds are set independently.
 */
using Drasavo.Data.Query;
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IVTG : IGroundSpeed
    {
        double TrackMadeGood { get; set; }
        String TrackMadeGoodType { get; set; }

        String GroundSpeedKnotsTxt { get; set; }
        double GroundSpeedKM { get; set; }
        String GroundSpeedKMTxt { get; set; }


    }
}
