using System;
using NMEA;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// True heading from a THS sentence. Mode tells the receiver whether the reading can be
    /// accepted.
    /// </summary>
    public class THS : IHeading, ISensorReading
    {
        public THS(NMEAStandardSentence sentence)
        {
            DecodeTHS(sentence);
        }

        #region IHeading Members

        public double Reading { get; set; }
        public string Mode { get; set; }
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
        /// <summary>
        /// Decodes a NMEAStandardSentence with the THS id into a THS instance. 
        /// </summary>
        /// <param name="sentence">NMEAStandardSentence instance to decode</param>
        private void DecodeTHS(NMEAStandardSentence sentence)
        {
            try
            {
                //THS    0       x.x        Reading x.xº
                //Mode 1       a        A or V
                //c..c 2       checksum
                //CR LF     
                if (sentence.SentenceID == SentenceIdentifiers.THS)
                {
                    // A reading that does not parse becomes 0. Mode is read afterwards, so a
                    // sentence missing its mode field leaves Mode null after the catch.
                    double dblReading;
                    double.TryParse(Convert.ToString(sentence.parameters[0],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblReading);
                    Reading = dblReading;
                    // Always "T", because THS carries only a true heading.
                    ReadingType = "T";
                    Mode = Convert.ToString(sentence.parameters[1]);


                }



            }
            catch { }
        }
    }
}
