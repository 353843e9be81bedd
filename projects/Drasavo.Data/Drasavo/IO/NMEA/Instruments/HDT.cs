using System;
using NMEA;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// True heading from an HDT sentence. ReadingType is copied from the sentence, not set to a
    /// fixed value.
    /// </summary>
    public class HDT : IHeading, ISensorReading
    {
        public HDT(NMEAStandardSentence sentence)
        {
            DecodeHDT(sentence);
        }

        /// <summary>
        /// Decodes a NMEAStandardSentence with the HDT id into a HDT instance. 
        /// </summary>
        /// <param name="sentence">NMEAStandardSentence instance to decode</param>
        private void DecodeHDT(NMEAStandardSentence sentence)
        {
            try
            {
                //''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''''
                //'       x.x         Heading Degrees, true
                //'       T           Heading SelectT, true
                //'       hh          Checksum
                //' <CR><LF>
                //'    ID$HDT
                //'    
                //' Vtg.    ID$VHW,x.x,T,x.x,M,x.x,N,x.x,K*hh<CR><LF>
                //'HDG.    ID$HDG, 79.0,  ,  , 5.0, E*29
                //HDT  HeaDing True
                //Description:
                //This sentence contains the compass heading to true north.


                // Process Sentence
                if (sentence.SentenceID == SentenceIdentifiers.HDT)
                {
                    double dblReading;
                    // An empty or non-numeric heading field is rejected and leaves ReadingType null,
                    // as for a missing field.
                    if (!double.TryParse(Convert.ToString(sentence.parameters[0],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblReading))
                        return;
                    Reading = dblReading;
                    // Normally "T". A sentence missing this field throws after Reading is set, and
                    // the catch leaves ReadingType null.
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
