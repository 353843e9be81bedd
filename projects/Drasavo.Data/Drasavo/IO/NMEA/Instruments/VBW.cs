/*
 * Decodes a VBW sentence, which carries longitudinal and transverse speed through the water and
 * over the ground, each pair followed by a status text. Fields 0 to 5 map to the properties in
 * that order, and WaterSpeedType is always set to knots. SpeedLogReceiver compares WaterSpeedValid
 * against AcceptStrings to decide whether to trust the reading.
 */
using System;
using global::NMEA;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    public class VBW : IWaterSpeed, ISensorReading, IGroundSpeed
    {
        public VBW(NMEAStandardSentence sentence)
        {
            this.Decode(sentence);
        }

        public void Decode(NMEAStandardSentence sentence)
        {
            // Any exception, such as fewer than six parameters, is swallowed and leaves the
            // properties filled so far.
            try
            {
                if (sentence.SentenceID == global::NMEA.SentenceIdentifiers.VBW)
                {
                    double val;

                    // Invariant culture on both conversion and parse means a '.' decimal separator
                    // is read the same on any system; a field that does not parse leaves its
                    // property at 0.
                    if (double.TryParse(Convert.ToString(sentence.parameters[0], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.WaterSpeedKnots = val;

                    if (double.TryParse(Convert.ToString(sentence.parameters[1], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.TransverseWaterSpead = val;

                    this.WaterSpeedValid = Convert.ToString(sentence.parameters[2]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[3], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.GroundSpeedKnots = val;

                    if (double.TryParse(Convert.ToString(sentence.parameters[4], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.TransverseGroundSpead = val;

                    this.GroundSpeedValid = Convert.ToString(sentence.parameters[5]);

                    this.WaterSpeedType = "Kn";

                }
            }
            catch
            {
            }
        }

        // Water speed knots
        public double WaterSpeedKnots { get; set; }

        // transverse water speed
        public double TransverseWaterSpead { get; set; }

        public string WaterSpeedType { get; set; }

        public string WaterSpeedValid { get; set; }


        // Ground speed knots
        public double GroundSpeedKnots { get; set; }

        // transverse ground speed
        public double TransverseGroundSpead { get; set; }
            
        // status validity data
        public string GroundSpeedValid { get; set; }

        public TrafficLight TrafficLight { get; set; }

        /// <summary>
        /// Status values a caller should treat as valid; the array is static and shared by all
        /// instances.
        /// </summary>
        public static string[] AcceptStrings = { "A" };
    }
}
