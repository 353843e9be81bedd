/*
 * Shifts a position by a ship-relative offset in metres: first sideways along the starboard beam,
 * then along the current heading, each as a rhumb-line step.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    public class OffsetHelper
    {
        //offset in metres Calculate in small angle
        public static GeogPosition ApplyOffset(GeogPosition geog, double OffsetCentre, double OffsetFwdAft)
        {
            // Starting from a copy means the caller's object is never returned itself, even when
            // no shift is applied.
            GeogPosition ret = new GeogPosition(geog.Latitude, geog.Longitude);
            if (InstrumentPanel.IsHeadingAvailable)
            {
                double head = InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading.Reading;
                // Without heading, or with a heading outside [0, 360), the position is returned
                // unchanged.
                if (head >= 0.0 && head < 360.0)
                {
                    double M1 = OffsetCentre / GeogPosition.METERSinNAUTICALMILE;
                    double M2 = OffsetFwdAft / GeogPosition.METERSinNAUTICALMILE;
                    if (M1 != 0 || M2 != 0)
                    {
                        double starboardBearing = head + 90.0;
                        // Wraps the beam bearing, so heading 300 gives 390, stored as 30; heading
                        // 270 gives exactly 360, which is kept as is.
                        starboardBearing = starboardBearing > 360.0 ? starboardBearing - 360.0 : starboardBearing;
                        ret = geog.RLDestination(starboardBearing, M1).RLDestination(head, M2);
                    }
                }
            }

            return ret;
        }
    }
}
