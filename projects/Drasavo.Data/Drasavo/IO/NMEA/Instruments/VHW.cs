/*
 * Decodes a VHW sentence into heading and speed through the water: fields 0 to 7 are true heading
 * and its marker, magnetic heading and its marker, speed in knots and its unit, and speed in km/h
 * and its unit. Reading holds the true heading so the object can serve as an IHeading. A field
 * that does not parse leaves its property at 0, and the parameterless constructor leaves
 * everything at default.
 */
using System;

using Drasavo.Data.General;

using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    using NMEA = global::NMEA;

    public class VHW : IHeading, ISensorReading, IWaterSpeed
    {
        public VHW(NMEA.NMEAStandardSentence sentence)
        {
            this.Decode(sentence);
        }

        public VHW() { }

        private void Decode(NMEA.NMEAStandardSentence sentence)
        {
            try
            {
                // Sentences of any other type are ignored, leaving every property at its default.
                if (sentence.SentenceID == NMEA.SentenceIdentifiers.VHW)
                {
                    double val;

                    if (double.TryParse(Convert.ToString(sentence.parameters[0], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.Reading = val;

                    this.ReadingType = Convert.ToString(sentence.parameters[1]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[2], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.MagneticReading = val;

                    this.MagneticReadingType = Convert.ToString(sentence.parameters[3]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[4], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.WaterSpeedKnots = val;

                    this.WaterSpeedType = Convert.ToString(sentence.parameters[5]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[6], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                        this.WaterSpeedKm = val;

                    this.WaterSpeedKmType = Convert.ToString(sentence.parameters[7]);
                }
            }
            catch (Exception ex)
            {
                // Unlike VBW and VTG, failures here, such as too few parameters, are reported
                // rather than swallowed; properties set before the failure remain.
                new ExceptionHandler(ex);
            }
        }

        public double Reading { get; set; }
        public string ReadingType { get; set; }
        public double MagneticReading { get; set; }
        public string MagneticReadingType { get; set; }
        public double WaterSpeedKnots { get; set; }
        public string WaterSpeedType { get; set; }
        public double WaterSpeedKm { get; set; }
        public string WaterSpeedKmType { get; set; }

        public TrafficLight TrafficLight { get; set; }
    }
}
