/*
 * Turns one GLL sentence into a GPSFix. Latitude, longitude, time, receiver status and mode are
 * read from fixed parameter positions. Status and mode are then mapped to the RecieverStatus and
 * FixQuality strings that GPSReceiver tests before it accepts the fix. Assigning GeogPosition runs
 * the base setter, so the antenna and hull offsets are applied during construction. Any exception
 * is swallowed, which leaves only the fields set before it.
 */
using Drasavo.Data.Navigation;
using NMEA;
using Quamero.Data.IHO;
using System;
using System.Globalization;
using System.Linq;

namespace Drasavo.IO.NMEA.Instruments
{
    public class GLLFix : GPSFix
    {
        public GLLFix(NMEAStandardSentence sentence, bool isPrimary, double offsetCentre, double offsetFwdAft, AlertPriority alertPriority) : base(isPrimary,offsetCentre,offsetFwdAft)
        {
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.GLL)
                {
                    double Lat;
                    // Parameters 0 to 3 are latitude, N/S, longitude and E/W. If latitude does not
                    // parse, longitude is not tried and GeogPosition stays unset.
                    if (double.TryParse(Convert.ToString(sentence.parameters[0], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out Lat))
                    {
                        if (Convert.ToString(sentence.parameters[1]).Contains("S"))
                        {
                            Lat *= -1;
                        }
                        double Lon;
                        if (double.TryParse(Convert.ToString(sentence.parameters[2], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out Lon))
                        {
                            if (Convert.ToString(sentence.parameters[3]).Contains("W"))
                            {
                                Lon *= -1;
                            }
                            GeogPosition = new GeogPosition(Lat, Lon, true);
                        }
                    }
                    DateTime st;
                    if (!TryParseTime(sentence.parameters[4], out st))
                    {
                        st = DateTime.UtcNow;
                    }
                    // Status "A" becomes "Valid". Any other value, such as "V", is kept as it is
                    // and later turns FixQuality into "No Fix".
                    RecieverStatus = Convert.ToString(sentence.parameters[5]) == "A" ? "Valid" : Convert.ToString(sentence.parameters[5]);
                    Mode = Convert.ToString(sentence.parameters[6]);
                    // A mode that matches neither branch leaves FixQuality null, and GPSReceiver
                    // lets a null quality through just as it does "GPS".
                    if (Mode.StartsWith("Valid") || Mode == "A")
                    {
                        FixQuality = "GPS";
                    }
                    else if (Mode.StartsWith("D"))
                    {
                        FixQuality = "DGPS";
                    }
                    // With an unassigned priority the status check is skipped, so the fix reaches
                    // the receiver as a valid GPS fix whatever the sentence reported.
                    if(alertPriority==AlertPriority.Unassigned)//Secondary device allow face through
                    {
                        this.FixQuality = "GPS";
                        this.RecieverStatus = "Valid";
                    }
                    else if (RecieverStatus!="Valid")
                    {
                        FixQuality = "No Fix";
                    }
                    TimeStamp = st;
                    FixSource = "GNSS";
                }
            }
            catch
            {
                //To maintain stable functioning
            }
        }
    }
}
