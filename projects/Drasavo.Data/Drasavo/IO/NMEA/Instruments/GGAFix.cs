using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AlarmHandling;
using NMEA;
using Quamero.Data.IHO;
using System;
using System.Globalization;
using System.Linq;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Parses a GGA sentence including satellites, HDOP, altitude and differential age; a failure
    /// partway keeps the fields already set.
    /// </summary>
    public class GGAFix : GPSFix
    {
        public GGAFix(NMEAStandardSentence sentence, bool isPrimary, double offsetCentre, double offsetFwdAft, IAlertHandler handler, AlertPriority alertPriority) : base(isPrimary,offsetCentre,offsetFwdAft)
        {
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.GGA)
                {
                    DateTime st;
                    if (!TryParseTime(sentence.parameters[0], out st))
                    {
                        st = DateTime.UtcNow;
                    }
                    TimeStamp = st;
                    double lat;
                    if (double.TryParse(Convert.ToString(sentence.parameters[1], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out lat))
                    {
                        if (Convert.ToString(sentence.parameters[2]).Contains("S"))
                        {
                            lat *= -1;
                        }
                        double lon;
                        if (double.TryParse(Convert.ToString(sentence.parameters[3], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out lon))
                        {
                            if (Convert.ToString(sentence.parameters[4]).Contains("W"))
                            {
                                lon *= -1;
                            }
                            GeogPosition = new GeogPosition(lat, lon, true);
                        }
                    }
                    int i;
                    if (int.TryParse(Convert.ToString(sentence.parameters[5]), out i))
                    {
                        // Quality 1 is GPS, 2, 4 and 5 are DGPS, 3 is PPP; 0 and any other number
                        // mean no fix.
                        switch (i)
                        {
                            case 1:
                                FixQuality = "GPS";
                                RecieverStatus = "Valid";
                                break;
                            case 2:
                            case 4:
                            case 5:
                                FixQuality = "DGPS";
                                RecieverStatus = "Valid";
                                break;
                            case 3:
                                FixQuality = "PPP";
                                RecieverStatus = "Valid";
                                break;
                            default:
                                FixQuality = "No Fix";
                                RecieverStatus = "Invalid";
                                break;
                        }
                    }
                    else
                    {
                        // A non-numeric quality is kept as text with "fix" removed, for example
                        // "GPS fix" becomes "GPS ". RecieverStatus stays unset.
                        FixQuality = Convert.ToString(sentence.parameters[5]);
                        FixQuality = FixQuality.Replace("fix", "");
                    }
                    // With no alert priority the fix is always marked DGPS and Valid, whatever the
                    // sentence says.
                    if (alertPriority == AlertPriority.Unassigned)//Secondary device allow face through
                    {
                        this.FixQuality = "DGPS";
                        this.RecieverStatus = "Valid";
                    }
                    int numSats;
                    if (int.TryParse(Convert.ToString(sentence.parameters[6]), out numSats))
                    {
                        NumberOfSatellites = numSats;
                    }
                    double hdop;
                    if (double.TryParse(Convert.ToString(sentence.parameters[7], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out hdop))
                    {
                        HDOP = hdop;
                    }
                    double height;
                    if (double.TryParse(Convert.ToString(sentence.parameters[8], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out height))
                    {
                        Altitude = String.Format("{0} {1}", height, Convert.ToString(sentence.parameters[9]));
                    }
                    // The second value is the geoidal separation and is kept in HeightAboveEllipsoid.
                    if (double.TryParse(Convert.ToString(sentence.parameters[10], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out height))
                    {
                        HeightAboveEllipsoid = String.Format("{0} {1}", height, Convert.ToString(sentence.parameters[11]));
                    }
                    double dgpsAge;
                    if (double.TryParse(Convert.ToString(sentence.parameters[12], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out dgpsAge))
                    {
                        TimeSinceDGPS = dgpsAge;
                    }
                    StationIdDGPS =Convert.ToString(sentence.parameters[13]);
                }
            }
            catch
            {
                //To maintain stable functioning
            }
        }

        public int NumberOfSatellites { get; private set; }

        public double HDOP { get; private set; }

        public string Altitude { get; private set; }

        public string HeightAboveEllipsoid { get; private set; }

        public double TimeSinceDGPS { get; private set; }

        public string StationIdDGPS { get; private set; }
    }
}
