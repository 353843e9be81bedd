/*
 * Decodes a VTG sentence into the course and ground-speed fields of AbstractVelocityMessage,
 * skipping the magnetic track in fields 2 and 3. As a side effect it tells the GPS receiver, when
 * one exists, whether a course over ground was present. Errors such as too few parameters are
 * swallowed, leaving whatever was decoded so far.
 */
using System;

using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    using NMEA = global::NMEA;

    public class VTG : AbstractVelocityMessage, ISensorReading
    {
        public VTG() { }

        public VTG(NMEA.NMEAStandardSentence sentence)
        {
            this.DecodeVTG(sentence);
        }

        private void DecodeVTG(NMEA.NMEAStandardSentence sentence)
        {
            try
            {
                if (sentence.SentenceID == NMEA.SentenceIdentifiers.VTG)
                {
                    double val;

                    // An empty or unparseable course field clears HasCOG, so the GPS receiver's
                    // flag follows the latest VTG.
                    if (double.TryParse(Convert.ToString(sentence.parameters[0], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                    {
                        this.TrackMadeGood = val;

                        if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
                            InstrumentPanel.TheInstrumentPanel.GPSReceiver.HasCOG = true;
                    }
                    else if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
                    {
                        InstrumentPanel.TheInstrumentPanel.GPSReceiver.HasCOG = false;
                    }

                    this.TrackMadeGoodType = Convert.ToString(sentence.parameters[1]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[4], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.GroundSpeedKnots = val;

                    this.GroundSpeedKnotsTxt = Convert.ToString(sentence.parameters[5]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[6], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.GroundSpeedKM = val;

                    this.GroundSpeedKMTxt = Convert.ToString(sentence.parameters[7]);

                    // Field 8 is the mode; a sentence without it throws here and is swallowed
                    // after everything else is set.
                    this.Mode = Convert.ToString(sentence.parameters[8]);
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Mode values listed as acceptable, shared by all instances.
        /// </summary>
        public static string[] AcceptStrings = { "A", "D" };
    }
}
