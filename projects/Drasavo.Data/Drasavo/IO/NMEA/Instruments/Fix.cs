using System;
using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    public class Fix : IFix, ISensorReading
    {
        private GeogPosition fix;
        /// <summary>
        /// Geographic Position
        /// </summary>
        public GeogPosition GeogPosition { get { return fix; }
            set
            {
                // Null is rejected so GetShiftedPosition and the distance helpers can dereference
                // the position without checks.
                if (value == null) { throw new ArgumentNullException("GeogPosition"); }
                fix = value;
            }
        }
        /// <summary>
        /// Timestamp of the fix, in UTC.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// (GPS, Decca, Omega, Consolian etc)
        /// </summary>
        public string FixSource { get; set; }
        public string RecieverStatus { get; set; }
        /// <summary>
        /// (Satellite number of satillites in view, signal quality etc)
        /// </summary>
        public string FixQuality { get; set; }
        public string Mode { get; set; }
        public string NavigationalStatus { get; set; }

        /// <summary>
        /// Offsets are in metres, X to starboard and Y ahead; a heading outside [0, 360) returns the
        /// unshifted position.
        /// </summary>
        public GeogPosition GetShiftedPosition(double heading, double offsetX, double offsetY)
        {
            if (heading >= 0 && heading < 360)
            {
                // 1852 metres per nautical mile, because RLDestination takes nautical miles; 926 m
                // becomes 0.5 NM.
                double nm_offset_x = offsetX / GeogPosition.METERSinNAUTICALMILE;
                double nm_offset_y = offsetY / GeogPosition.METERSinNAUTICALMILE;
                double bearingToStarboard = heading + 90.0;
                // Only values above 360 wrap, so heading 270 gives 360, not 0.
                bearingToStarboard = bearingToStarboard > 360 ? bearingToStarboard - 360 : bearingToStarboard;
                // Rhumb-line steps applied one after another: first sideways to starboard, then
                // along the heading.
                return GeogPosition.RLDestination(bearingToStarboard, nm_offset_x).RLDestination(heading, nm_offset_y);
            }
            return GeogPosition;
        }
        public TrafficLight TrafficLight { get; set; }
    }
}
