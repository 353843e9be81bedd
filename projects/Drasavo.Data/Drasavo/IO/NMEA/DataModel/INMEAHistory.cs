/*
 * One logged NMEA sentence, keeping both Log_Time and Time_Stamp, with talker and sentence IDs
 * held apart.
 */
using System;

namespace Drasavo.IO.NMEA.DataModel
{
    public interface INMEAHistory
    {
        DateTime Log_Time { get; set; }
        string Receiver_ID { get; set; }
        string Sentence { get; set; }
        string Sentence_ID { get; set; }
        int Sync_ID { get; set; }
        string Talker_ID { get; set; }
        DateTime Time_Stamp { get; set; }
    }
}
