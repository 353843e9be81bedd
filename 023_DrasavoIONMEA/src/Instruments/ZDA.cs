using System;
using System.Globalization;

using global::NMEA;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Decodes a ZDA time and date sentence from a GPS talker only.
    /// </summary>
    public class ZDA : IZDA
    {
        public ZDA(NMEAStandardSentence sentence)
        {
            this.DecodeZDA(sentence);
        }

        public DateTime DateTime { get; set; }

        private void DecodeZDA(NMEAStandardSentence sentence)
        {
            try
            {
                if (sentence.TalkerID == TalkerIdentifiers.GP
                    && sentence.SentenceID == SentenceIdentifiers.ZDA)
                {
                    // Field 0 is parsed with British culture; a value that does not parse leaves
                    // DateTime at its default.
                    if (DateTime.TryParse(Convert.ToString(sentence.parameters[0]), new CultureInfo("en-GB"), DateTimeStyles.None, out DateTime dt))
                        this.DateTime = dt;

                    int m, s, tmsec, ofh, ofm;
                    // These values are parsed into locals only and do not affect DateTime.
                    int.TryParse(Convert.ToString(sentence.parameters[1]), out m);
                    int.TryParse(Convert.ToString(sentence.parameters[2]), out s);
                    int.TryParse(Convert.ToString(sentence.parameters[3]), out tmsec);
                    int.TryParse(Convert.ToString(sentence.parameters[4]), out ofh);
                    int.TryParse(Convert.ToString(sentence.parameters[5]), out ofm);

                }
            }
            catch { }
        }

    }
}
