/*
 * Holds one position fix and the quality strings parsed from its sentence, and serves as the base
 * for the fix classes of each sentence type. The GeogPosition setter is where offsets are applied.
 * It first adds the configured antenna offset chosen by IsPrimary, then applies the constructor's
 * centre and fore-aft offsets through OffsetHelper. As a result the getter returns the adjusted
 * position rather than the value assigned. GetShiftedPosition moves that adjusted position further
 * relative to a heading.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Exec;
using System;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    public class GPSFix : IFix, ISensorReading
    {
        private GeogPosition geogOffset;

        /// <summary>
        /// Derived constructors assign GeogPosition in their bodies, which run after this
        /// constructor. By then IsPrimary and the offsets that the setter reads are already in
        /// place.
        /// </summary>
        public GPSFix(bool isPrimary,double offsetCentre, double offsetFwdAft)
        {
            IsPrimary = isPrimary;
            OffsetCentre = offsetCentre;
            OffsetFwdAft = offsetFwdAft;
        }

        /// <summary>
        /// Reads a sentence's time field (hhmmss with up to three decimals) as the UTC time of day
        /// on today's UTC date.
        /// </summary>
        protected static bool TryParseTime(object field, out DateTime time)
        {
            return DateTime.TryParseExact(Convert.ToString(field, CultureInfo.InvariantCulture), new[] { "HHmmss", "HHmmss.f", "HHmmss.ff", "HHmmss.fff" }, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time);
        }

        public double OffsetCentre { get; private set; }

        public double OffsetFwdAft { get; private set; }

        public TrafficLight TrafficLight { get; set; }

        public bool IsPrimary { get; private set; }

        public string RecieverStatus { get; set; }

        public string FixQuality { get; set; }

        public string Mode { get; set; }

        public string NavigationalStatus {get; set;}

        public GeogPosition GeogPosition { get {
                return geogOffset;
            }
            set {
                double x;
                double y;
                // The primary receiver uses the GNSS offsets and any other receiver uses the GNSS2
                // ones. Each is divided by METERSinNAUTICALMILE before being passed as an
                // RLDestination distance.
                if (IsPrimary)
                {
                    x = InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSSOffsetX / GeogPosition.METERSinNAUTICALMILE;
                    y = InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSSOffsetY / GeogPosition.METERSinNAUTICALMILE;
                }
                else
                {
                    x = InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSS2OffsetX / GeogPosition.METERSinNAUTICALMILE;
                    y = InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSS2OffsetY / GeogPosition.METERSinNAUTICALMILE;
                }
                if(x==0&&y==0)
                {
                    geogOffset = value;
                }
                else
                {
                    // The configured offset moves X along true bearing 90 and Y along bearing 0,
                    // regardless of heading. The constructor offsets are then applied in both
                    // branches.
                    geogOffset = value.RLDestination(90.0, x).RLDestination(0.0, y);
                }
                geogOffset = OffsetHelper.ApplyOffset(geogOffset, OffsetCentre, OffsetFwdAft);
            }
        }

        /// <summary>
        /// Shifts the position by offsetX to starboard and offsetY ahead for the given heading; a
        /// heading outside [0, 360) returns the position unmoved.
        /// </summary>
        public GeogPosition GetShiftedPosition(double heading, double offsetX, double offsetY)
        {
            if (heading >= 0 && heading < 360)
            {
                double x = offsetX / GeogPosition.METERSinNAUTICALMILE;
                double y = offsetY / GeogPosition.METERSinNAUTICALMILE;
                double headingX = heading;
                double headingY = heading;
                headingX = headingX + 90.0;
                // Only values above 360 wrap. Heading 300 gives 390 and then 30, while heading 270
                // gives exactly 360.
                headingX = headingX > 360.0 ? headingX - 360.0 : headingX;
                GeogPosition posX = null;
                // A zero offset skips RLDestination on that axis. The starting point is
                // GeogPosition, which already carries the setter's offsets.
                if (x != 0)
                {
                    posX = GeogPosition.RLDestination(headingX, x);
                }
                else
                {
                    posX = GeogPosition;
                }
                if (y != 0)
                {
                    return posX.RLDestination(headingY, y);
                }
                return posX;
            }
            return GeogPosition;
        }

        public DateTime TimeStamp { get; set; }

        public string FixSource { get; set; }
    }
}
