/*
 * Decodes one NAVTEX received-message sentence into public fields. These are the part count and
 * part number, a sequential ID shared by the parts of one message, message code, frequency, time,
 * day, month, year, character counts, status and text. Decode reads fixed positions 0 to 11 and
 * rejoins every later field into Msg, so text containing commas survives the sentence's own comma
 * splitting. Fields that fail to parse keep their initial values, and an exception goes to
 * ExceptionHandler, leaving the object partly filled. Combine lets a receiver append the text of
 * later parts to the first.
 */
using System;
using System.Linq;
using Drasavo.Data.General;
using NMEA;

namespace Drasavo.IO.NMEA
{
    public class NRX
    {
        public string TalkerID;
        /// <summary>
        /// Stays 0 when the count does not parse; NavTextReceiver then treats the sentence as a
        /// fragment rather than a single-part message.
        /// </summary>
        public int NumberOfSentences = 0;
        public int SentenceNumber = 0;
        public int SequentialID = 0;
        public string MessageCode;
        public int Frequency;
        public DateTime Time;
        public int Day;
        public int Month;
        public int Year;
        public int TotalNumberOfCharacters;
        public int TotalNumberOfBadCharacters;
        public string Msg;
        public string Status = "A";

        public NRX(NMEAStandardSentence sentence)
        {
            Decode(sentence);
        }

        /// <summary>
        /// Only the text is appended, and every header field stays that of this part, so the caller
        /// must combine parts in SentenceNumber order.
        /// </summary>
        public void Combine(NRX fragment)
        {
            this.Msg += fragment.Msg;
        }

        private void Decode(NMEAStandardSentence sentence)
        {
            try
            {
                // A sentence with too few fields throws at the first missing index, and the catch
                // below keeps the fields set before it.
                if (sentence.SentenceID == SentenceIdentifiers.NRX)
                {
                    this.TalkerID = sentence.TalkerID.ToString();
                    if (int.TryParse(Convert.ToString(sentence.parameters[0]), out int numberOf))
                    {
                        this.NumberOfSentences = numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[1]), out numberOf))
                    {
                        this.SentenceNumber = numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[2]), out numberOf))
                    {
                        this.SequentialID = numberOf;
                    }
                    this.MessageCode = Convert.ToString(sentence.parameters[3]);
                    if (int.TryParse(Convert.ToString(sentence.parameters[4]), out numberOf))
                    {
                        this.Frequency = numberOf;
                    }
                    // DateTime.TryParse uses the current culture; an empty or unreadable time
                    // falls back to the current UTC time.
                    if (!DateTime.TryParse(Convert.ToString(sentence.parameters[5]), out DateTime timeIn))
                    {
                        timeIn = DateTime.UtcNow;
                    }
                    this.Time = timeIn;
                    if (int.TryParse(Convert.ToString(sentence.parameters[6]), out numberOf))
                    {
                        this.Day = numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[7]), out numberOf))
                    {
                        this.Month = numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[8]), out numberOf))
                    {
                        this.Year = numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[9]), out numberOf))
                    {
                        this.TotalNumberOfCharacters = numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[10]), out numberOf))
                    {
                        this.TotalNumberOfBadCharacters = numberOf;
                    }
                    this.Status = Convert.ToString(sentence.parameters[11]);
                    this.Msg = "";
                    // Example: fields 12 and 13 holding "HELLO" and " WORLD" give "HELLO, WORLD,",
                    // and the trim gives "HELLO, WORLD". TrimEnd removes every trailing comma, so
                    // empty trailing fields vanish too.
                    for (int i = 12; i < sentence.parameters.Count(); i++)
                    {
                        this.Msg += Convert.ToString(sentence.parameters[i]) + ",";
                    }
                    this.Msg = this.Msg.TrimEnd(',');
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }
    }
}
