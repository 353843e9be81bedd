using System;
using Drasavo.Data.General;
using System.Globalization;
using NMEA;
using Drasavo.IO.NMEA.AlarmHandling;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Datum sentence decoder. As a side effect it raises or clears the Datum alert on the handler
    /// it is given.
    /// </summary>
    public class DTM : IDTM
    {
        public DTM(NMEAStandardSentence sentence, IAlertHandler handler)
        {
            DecodeDTM(sentence, handler);
        }
        #region Properties
        public string LocalDatum { get; set; }
        public string LocalDatumStub { get; set; }
        public double LatOffsetMin { get; set; }
        public double LonOffsetMin { get; set; }
        public string Datum { get; set; }
        #endregion

        #region Private Methods
        #region Reasding SENTENCE
        /// <summary>
        /// Any exception is swallowed. If it happens before the alert step, the Datum alert is left
        /// unchanged.
        /// </summary>
        private void DecodeDTM(NMEAStandardSentence sentence, IAlertHandler handler)
        {
            try
            {
                //Lcl  0   c--c          Local datum (W84, W72, S84, etc.)
                //Sub  1   c--c          Local datum subdivision code
                //Lat  2   x.xxxxx         Latitude offset in minutes:
                //NS   3   c               N or S
                //Lon  4   xxx.xxxxx     Longitude offset in minutes:
                //EW   5   c E or W
                //Alt  6   x.xx            Altitude (in meters):
                //Datum    7   c--c          Reference datum (e.g. W84 W72 S84 NAD8)
                //cc       8                Checksum
                //*cr*lf
                if (sentence.SentenceID == SentenceIdentifiers.DTM)
                {
                    // localdatum
                    LocalDatum = Convert.ToString(sentence.parameters[0]);
                    LocalDatumStub = Convert.ToString(sentence.parameters[1]);
                    // Latitude offset in minutes
                    double dblLatitude;
                    // An offset that does not parse becomes 0. The hemisphere letter is still
                    // applied afterwards.
                    double.TryParse(Convert.ToString(sentence.parameters[2],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblLatitude);
                    if (Convert.ToString(sentence.parameters[3]).Contains("S"))
                        dblLatitude *= -1;
                    LatOffsetMin = dblLatitude;
                    // Longitude offset in minutes
                    double dblLongitude;
                    double.TryParse(Convert.ToString(sentence.parameters[4],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblLongitude);
                    if (Convert.ToString(sentence.parameters[5]).Contains("W"))
                        dblLongitude *= -1;
                    LonOffsetMin = dblLongitude;
                    // Datum
                    Datum = Convert.ToString(sentence.parameters[7]);
                    // The alert clears only when both the local datum and the reference datum are
                    // exactly "W84". The match is case-sensitive, so anything else, including an
                    // empty field, raises a warning.
                    if (string.Equals(Datum, "W84") && string.Equals(LocalDatum, "W84"))
                    {
                        handler.ResetAlert(AlertType.Datum);
                    }
                    else
                    {
                        handler.SetWarning(AlertType.Datum).
                            Message = string.Format("Different geodetic datum local datum is set to {0} and datum is set to {1}.",
                            LocalDatum, Datum);
                    }
                }
            }
            catch { }
        }
        #endregion
        #endregion

    }
}
