/*
 * Holds one logged NMEA sentence with its receiver, talker and sentence IDs, plus timestamps, for
 * INMEAHistory.
 */
using System;

namespace Drasavo.IO.NMEA.DataModel
{
    public class NMEAHistory : INMEAHistory
    {
        #region INMEAHistory Members

        public int Sync_ID { get; set; }
        public string Receiver_ID { get; set; }
        public string Talker_ID { get; set; }
        public string Sentence_ID { get; set; }
        public string Sentence { get; set; }
        public DateTime Time_Stamp { get; set; }
        public DateTime Log_Time { get; set; }

        #endregion
    }
}
