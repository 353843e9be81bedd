/*
 * Turns one GNS sentence into a GPSFix, reading time, position, a mode string and the navigational
 * status from fixed parameter positions. The mode string is reduced to a single FixQuality value
 * by a fixed order of precedence. The navigational status is kept raw so GPSReceiver can check it
 * against AcceptedStatus. Setting GeogPosition goes through the base setter, so offsets are
 * applied here. Exceptions are swallowed, which leaves a partly filled fix.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AlarmHandling;
using NMEA;
using Quamero.Data.IHO;
using System;
using System.Globalization;
using System.Linq;

namespace Drasavo.IO.NMEA.Instruments
{
    public class GNSFix : GPSFix
    {
        public GNSFix(NMEAStandardSentence sentence, bool isPrimary, double offsetCentre,double offsetFwdAft,IAlertHandler handler,AlertPriority alertPriority) : base(isPrimary,offsetCentre,offsetFwdAft)
        {
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.GNS)
                {
                    DateTime st;
                    // Parameter 0 is the time. If it does not parse, the fix is stamped with the
                    // current UTC time instead.
                    if (!TryParseTime(sentence.parameters[0], out st))
                    {
                        st = DateTime.UtcNow;
                    }
                    TimeStamp = st;
                    double Lat;
                    if (double.TryParse(Convert.ToString(sentence.parameters[1], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out Lat))
                    {
                        if (Convert.ToString(sentence.parameters[2]).Contains("S"))
                        {
                            Lat *= -1;
                        }
                        double Lon;
                        if (double.TryParse(Convert.ToString(sentence.parameters[3], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out Lon))
                        {
                            if (Convert.ToString(sentence.parameters[4]).Contains("W"))
                            {
                                Lon *= -1;
                            }
                            GeogPosition = new GeogPosition(Lat, Lon, true);
                        }
                    }
                    Mode = Convert.ToString(sentence.parameters[5]);
                    // Navigational status comes from parameter 12. A sentence with fewer fields
                    // throws here, and the fix is left with Mode set but no FixQuality.
                    NavigationalStatus = Convert.ToString(sentence.parameters[12]);
                    // Mode can hold several characters, and the first letter found in the order P,
                    // D, F, R, A decides the result. For example, "AD" gives "DGPS" and "NN" gives
                    // "No Fix".
                    if (Mode.Contains("P"))
                    {
                        FixQuality = "PPP";
                    }
                    else if (Mode.Contains("D"))
                    {
                        FixQuality = "DGPS";
                    }
                    else if (Mode.Contains("F"))
                    {
                        FixQuality = "DGPS";
                    }
                    else if (Mode.Contains("R"))
                    {
                        FixQuality = "DGPS";
                    }
                    else if (Mode.Contains("A"))
                    {
                        FixQuality = "GPS";
                    }
                    else
                    {
                        FixQuality = "No Fix";
                    }
                    TimeStamp = st;
                    FixSource = "GNSS";
                    // An unassigned priority overrides both the parsed quality and the parsed
                    // status, so GPSReceiver treats the fix as GPS whatever the sentence said.
                    if (alertPriority == AlertPriority.Unassigned)//Secondary device allow face through
                    {
                        this.FixQuality = "GPS";
                        this.NavigationalStatus = "V";
                    }
                }
            }
            catch
            {
                //To maintain stable functioning
            }
        }
    }
}
