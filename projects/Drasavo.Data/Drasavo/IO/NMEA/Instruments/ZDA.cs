/*
 * Decodes a ZDA sentence from a GPS talker into one DateTime built from the date fields plus the
 * time of day; the local-zone offsets are not applied.
 */
using System;
using System.Globalization;

using global::NMEA;

namespace Drasavo.IO.NMEA.Instruments
{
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
                // Only a GP talker is decoded; ZDA from any other talker leaves DateTime at its
                // default.
                if (sentence.TalkerID == TalkerIdentifiers.GP
                    && sentence.SentenceID == SentenceIdentifiers.ZDA)
                {
                    int m, s, tmsec, ofh, ofm;
                    // Fields 1-3 hold day, month and year; fields 4-5 are parsed into locals only.
                    int.TryParse(Convert.ToString(sentence.parameters[1]), out m);
                    int.TryParse(Convert.ToString(sentence.parameters[2]), out s);
                    int.TryParse(Convert.ToString(sentence.parameters[3]), out tmsec);
                    int.TryParse(Convert.ToString(sentence.parameters[4]), out ofh);
                    int.TryParse(Convert.ToString(sentence.parameters[5]), out ofm);

                    // Field 0 is the time of day (hhmmss.ss); a value that does not parse leaves
                    // DateTime at its default.
                    if (DateTime.TryParseExact(Convert.ToString(sentence.parameters[0], CultureInfo.InvariantCulture), new[] { "HHmmss", "HHmmss.f", "HHmmss.ff", "HHmmss.fff" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                        this.DateTime = new DateTime(tmsec, s, m).Add(dt.TimeOfDay);

                }
            }
            catch { }
        }

    }
}
