using System;
using NMEA;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Magnetic heading from an HDM sentence. The reading is stored as received, with no deviation
    /// or variation applied.
    /// </summary>
    public class HDM : IHeading, ISensorReading
    {
        public HDM(NMEAStandardSentence sentence)
        {
            DecodeHDM(sentence);
        }

        /// <summary>
        /// Decodes a NMEAStandardSentence with the HDM id into a HDM instance. 
        /// </summary>
        /// <param name="sentence">NMEAStandardSentence instance to decode</param>
        private void DecodeHDM(NMEAStandardSentence sentence)
        {
            try
            {
                //   $--HDM,x.x,M*hh<CR><LF>
                //HDM,x.x,M*7D
                //  
                //   where:
                //              HDM          Heading- Magnetic
                //              x.x          Degrees
                //              M            Magnetic
                //              hh           Mandatory NMEA checksum

                if (sentence.SentenceID == SentenceIdentifiers.HDM)
                {
                    double dblReading;
                    // An empty or non-numeric heading field is rejected and leaves ReadingType null,
                    // so the receiver does not take it.
                    if (!double.TryParse(Convert.ToString(sentence.parameters[0],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblReading))
                        return;
                    
                    Reading = dblReading;
                    // Normally "M". It is copied from the sentence, so a malformed field passes
                    // through unchanged.
                    ReadingType = Convert.ToString(sentence.parameters[1]);
                }
            } 
            catch { }
        }

        #region IHeading Members

        public double Reading{get;set;}

        public string ReadingType
        {
            get;
            set;
        }

        public TrafficLight TrafficLight
        {
            get;
            set;
        }

        #endregion
    }
}
