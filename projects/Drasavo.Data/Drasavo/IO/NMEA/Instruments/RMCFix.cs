/*
 * Builds a GPS fix from an RMC sentence: time, validity, position, speed and course over ground,
 * magnetic variation, mode and navigational status. The constructor passes the primary flag and
 * antenna offsets to GPSFix, then runs Decode, which fills the properties field by field. A field
 * that fails to parse leaves its property unchanged, and an alert priority of None forces the fix
 * quality and status to fixed values. FullDecode is a separate decoder that converts the position
 * to decimal degrees and builds the timestamp from the sentence's date.
 */
using System;
using System.Linq;
using NMEA;
using System.Globalization;
using Drasavo.Data.Navigation;
using Quamero.Data.IHO;
using Drasavo.IO.NMEA.AlarmHandling;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Adds RMC-specific values on top of GPSFix, all taken from the single sentence given to the
    /// constructor.
    /// </summary>
    public class RMCFix : GPSFix
    {
        public RMCFix(NMEAStandardSentence sentence, bool isPrimary,double offsetCentre,double offsetFwdAft,AlertPriority alertPriority)
            : base(isPrimary, offsetCentre, offsetFwdAft)
        {
            Decode(sentence, alertPriority);
        }
        // Recommended minimum specific GPS/TRANSIT Data
        #region Reasding NMEAStandardSentence
        private void Decode(NMEAStandardSentence sentence, AlertPriority alertPriority)
        {
            // Any exception, such as an index past the end of a short sentence, ends decoding
            // silently. Properties set before the exception keep their values.
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.RMC)
                {
                    // [0] -> Time of Fix (HHMMSSS.SSS) UTC
                    DateTime time;
                    // The time field (hhmmss.ss) gives the UTC time of day on today's UTC date. If it
                    // does not parse, the fix is stamped with the local clock's UTC time, so
                    // TimeStamp is never left at its default value.
                    if (!TryParseTime(sentence.parameters[0], out time))
                    {
                        time = DateTime.UtcNow;
                    }
                    TimeStamp = time;
                    // [1] -> Navigation Receiver Warning (A) -> A=Data Valid, V= Data Not Valid 
                    Validity = Convert.ToString(sentence.parameters[1]); ;
                    // RecieverStatus gets the same raw A/V letter as Validity.
                    RecieverStatus = Validity;

                    double dblCurrentMarkerLatitude;
                    // Latitude is stored as parsed, in the sentence's ddmm.mmmm form, and is not
                    // converted to degrees. For example, "4807.038" with "S" becomes -4807.038,
                    // and GeogPosition receives it with its third argument set to true.
                    if (double.TryParse(Convert.ToString(sentence.parameters[2],
                        CultureInfo.InvariantCulture), NumberStyles.Number,
                        CultureInfo.InvariantCulture, out dblCurrentMarkerLatitude))
                        // [2] -> Current Latitude (Degrees)(DDMM.MMMM)
                        // [3] -> North or South (N/S)
                    {
                        if (Convert.ToString(sentence.parameters[3]).Contains("S"))
                            dblCurrentMarkerLatitude *= -1;
                        double dblCurrentMarkerLongitude;
                        if (double.TryParse(Convert.ToString(sentence.parameters[4],
                            CultureInfo.InvariantCulture), NumberStyles.Number,
                            CultureInfo.InvariantCulture, out dblCurrentMarkerLongitude))
                        {
                            if (Convert.ToString(sentence.parameters[5]).Contains("W"))
                                dblCurrentMarkerLongitude *= -1;
                            // GeogPosition is replaced only when both latitude and longitude
                            // parse; otherwise it keeps what the GPSFix base holds.
                            GeogPosition = new Data.Navigation.GeogPosition(dblCurrentMarkerLatitude,
                                                                            dblCurrentMarkerLongitude, true);
                        }
                    }
                    double dblSog;
                    // SOG and COG are set only when the parse succeeds, so an empty field leaves 0
                    // on a new fix.
                    if (double.TryParse(Convert.ToString(sentence.parameters[6],
                        CultureInfo.InvariantCulture), NumberStyles.Number,
                        CultureInfo.InvariantCulture, out dblSog))
                        // [6 ] -> Speed Over Ground / SOG (Knots) 
                        SOG = dblSog;
                    double dblCog;
                    if (double.TryParse(Convert.ToString(sentence.parameters[7],
                        CultureInfo.InvariantCulture), NumberStyles.Number,
                        CultureInfo.InvariantCulture, out dblCog))
                        COG = dblCog;
                    // Make it with E/W 
                    double dblVariantion;
                    // Field 8, the date, is skipped here, so TimeStamp carries only the time field's
                    // time of day.
                    if (double.TryParse(Convert.ToString(sentence.parameters[9],
                        CultureInfo.InvariantCulture), NumberStyles.Number,
                        CultureInfo.InvariantCulture, out dblVariantion))
                        Variation = dblVariantion;

                    // The W test runs even when field 9 did not parse, and then negates the
                    // current Variation, which is 0 on a new fix. For example, "003.1" with "W"
                    // gives -3.1.
                    if (Convert.ToString(sentence.parameters[10]).Contains("W"))
                        Variation *= -1;
                    //11  Mode indicator, (A=Autonomous, D=Differential, E=Estimated, N=Data not valid)
                    Mode = Convert.ToString(sentence.parameters[11]);
                    // The letters are tested in this order with Contains, and the first match
                    // wins. D, F or R give DGPS, then A gives GPS, then P gives PPP. "N", "E" or
                    // an empty field give "No Fix".
                    if (Mode.Contains("D"))
                        FixQuality = "DGPS";
                    else if (Mode.Contains("F"))
                        FixQuality = "DGPS";
                    else if (Mode.Contains("R"))
                        FixQuality = "DGPS";
                    else if (Mode.Contains("A"))
                        FixQuality = "GPS";
                    else if (Mode.Contains("P"))
                        FixQuality = "PPP";
                    else
                        FixQuality = "No Fix";
                    // Field 12 is present only in longer RMC sentences; without it the status
                    // defaults to "V".
                    if (sentence.parameters.Count() > 12)
                        NavigationalStatus = Convert.ToString(sentence.parameters[12]);
                    else
                        NavigationalStatus = "V";

                    // With no alert priority, quality and status are forced to "GPS" and "V",
                    // whatever the sentence said.
                    if(alertPriority == AlertPriority.None)
                    {
                        FixQuality = "GPS";
                        NavigationalStatus = "V";
                    }
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Converts the position fields from ddmm.mmm and dddmm.mmm to signed decimal degrees, and
        /// builds TimeStamp from the time and date fields. Each Substring needs a full-length
        /// field. A short or empty field throws, the catch swallows the exception, and the later
        /// fields stay unset.
        /// </summary>
        private void FullDecode(NMEASentence sentence)
        {
            try
            {
                /* Recommanded Minumum Specific GPS?TRANSIT Data 
                 Localizer_Pro reading of 
                 $GPRMC,,V,,,,,,,,,,N*53 CR/LF
                 * Where:
                    RMC          Recommended Minimum sentence C
                    123519       Fix taken at 12:35:19 UTC
                    A            Status A=active or V=Void.
                    4807.038,N   Latitude 48 deg 07.038' N
                    01131.000,E  Longitude 11 deg 31.000' E
                    022.4        Speed over the ground in knots
                    084.4        Track angle in degrees True
                    230394       Date - 23rd of March 1994
                    003.1,W      Magnetic Variation
                    *6C          The checksum data, always begins with *
                */
                // [0] -> TimeStamp (UTC Time)
                string strTimeStamp = Convert.ToString(sentence.parameters[0]);
                // The hhmmss hours, minutes and seconds are cut from fixed positions, so any
                // fractional seconds are dropped.
                int intHh;
                int.TryParse(strTimeStamp.Substring(0, 2), out intHh);
                int intMm;
                int.TryParse(strTimeStamp.Substring(2, 2), out intMm);
                int intSs;
                int.TryParse(strTimeStamp.Substring(4, 2), out intSs);
                Validity = Convert.ToString(sentence.parameters[1]); ;
                // [2] -> Latitude
                string strLatitude = Convert.ToString(sentence.parameters[2]);
                double dblLatDegree;
                double.TryParse(strLatitude.Substring(0, 2), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out dblLatDegree);
                double dblLatMinute;
                double.TryParse(strLatitude.Substring(2, 5), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out dblLatMinute);
                // For example, "4807.038" gives 48 + 7.038 / 60 = 48.1173 degrees.
                double dblCurrentMarkerLatitude = dblLatDegree + dblLatMinute / 60.0d;
                // [3] -> N/S
                if (Convert.ToString(sentence.parameters[3]).Contains("S"))
                    dblCurrentMarkerLatitude *= -1;
                // [4] -> Longitude
                string strLongitude = Convert.ToString(sentence.parameters[4]);
                double dblLongDegree;
                double.TryParse(strLongitude.Substring(0, 3), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out dblLongDegree);
                double dblLongMinute;
                double.TryParse(strLongitude.Substring(3, 5), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out dblLongMinute);
                // For example, "01131.000" gives 11 + 31.000 / 60 = 11.5167 degrees, made negative
                // for W.
                double dblCurrentMarkerLongitude = dblLongDegree + dblLongMinute / 60.0d;
                if (Convert.ToString(sentence.parameters[5]).Contains("W"))
                    dblCurrentMarkerLongitude *= -1;
             

                // GeogPosition
                this.GeogPosition = new Data.Navigation.GeogPosition(dblCurrentMarkerLatitude,
                                                                     dblCurrentMarkerLongitude, true);
                // [6] -> Speed Over Ground / Speed (Knots) 
                double dblSog;
                if (double.TryParse(Convert.ToString(sentence.parameters[6],
                    CultureInfo.InvariantCulture), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out dblSog))
                    SOG = dblSog;
                // [7] -> Course
                double dblCog;
                if (double.TryParse(Convert.ToString(sentence.parameters[7]),
                    NumberStyles.Number, CultureInfo.InvariantCulture, out dblCog))
                    COG = dblCog;
                // [8] -> Date (UTC Date)
                string strDate = Convert.ToString(sentence.parameters[8]);
                int intDd;
                int.TryParse(strDate.Substring(0, 2), out intDd);
                int intMo;
                int.TryParse(strDate.Substring(2, 2), out intMo);
                int intYy;
                int.TryParse(strDate.Substring(4, 2), out intYy);
                // The date is ddmmyy, and the year is 2000 + yy. A zero or out-of-range day or
                // month makes the DateTime constructor throw, so TimeStamp, Variation and Mode are
                // then not set.
                DateTime dtTimeStamp = new DateTime(2000 + intYy, intMo, intDd, intHh, intMm, intSs);
                this.TimeStamp = dtTimeStamp;
                // [9] -> Magnetic Variation
                double dblMagVar;
                if (double.TryParse(Convert.ToString(sentence.parameters[9],
                    CultureInfo.InvariantCulture), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out dblMagVar))
                    Variation = dblMagVar;
                // [10] -> E/W Hemisphere

                if (Convert.ToString(sentence.parameters[10]).Contains("W"))
                    Variation *= -1;
                Mode = Convert.ToString(sentence.parameters[11]);
            }

            catch
            {
            }
        }

        #region Properties
        /// <summary>
        /// Raw status letter from field 1: "A" for valid data and "V" for data that is not valid.
        /// </summary>
        public string Validity { get; set; }
        public double SOG { get; set; }
        public double COG { get; set; }
        /// <summary>
        /// Magnetic variation in degrees, negative when the sentence marks it W.
        /// </summary>
        public double Variation { get; set; }
        #endregion
    }
}
