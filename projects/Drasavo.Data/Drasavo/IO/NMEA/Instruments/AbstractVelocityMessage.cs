/*
 * Holds course over ground, ground speed in knots and km/h with their unit texts, a mode text and
 * a display status; VTG fills these from a sentence.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public class AbstractVelocityMessage : IVTG, IGroundSpeed
    {
        public double TrackMadeGood { get; set; }
        public string TrackMadeGoodType { get; set; }
        public double GroundSpeedKnots { get; set; }
        public string GroundSpeedKnotsTxt { get; set; }
        public double GroundSpeedKM { get; set; }
        public string GroundSpeedKMTxt { get; set; }
        public string Mode { get; set; }

        public TrafficLight TrafficLight { get; set; }
    }
}
