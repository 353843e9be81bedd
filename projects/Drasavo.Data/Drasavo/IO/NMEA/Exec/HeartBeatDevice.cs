/*
 * Builds and parses HBT heartbeat sentences. SendHBT formats the source, send interval, status "A"
 * and a rolling count, then tag-block encodes the sentence and converts it to UTF-8 bytes. Decode
 * splits a comma-separated sentence into an HBT value.
 */
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Linq;

namespace Drasavo.IO.NMEA.Exec
{
    public struct HBT
    {
        public string From { get; set; }
        public string Status { get; set; }
        public double Interval { get; set; }
        public double Count { get; set; }
    }

    public class HeartBeatDevice
    {
        private int hbtSendInterval = 60;
        private int hbtSendCount;

        private void SendHBT()
        {
            string hbtSentence = "A";
            string sentenceForSend = $"${InstrumentPanel.TheInstrumentPanel.RouterConfig.Src}HBT,{hbtSendInterval},{hbtSentence},{hbtSendCount}";

            // The count wraps after 9, so successive sentences carry 0, 1, …, 9, 0. Each sentence
            // uses the count from before the increment.
            if (hbtSendCount == 9)
                hbtSendCount = 0;
            else
                hbtSendCount++;

            var ret = new IEC61162.TagBlockHelper().Encode(sentenceForSend, true, "", "");
            var hbtBytes = System.Text.Encoding.UTF8.GetBytes(ret);
        }

        public HBT Decode(string msg)
        {
            var hbt = new HBT();
            try
            {
                var hbtData = msg.Split(new char[] { ',' });

                // More than four fields returns an empty HBT. Fewer than four throws on indexing,
                // which is caught, so the fields set before the throw are kept.
                if (hbtData.Count() > 4)
                    return hbt;

                hbt.From = hbtData[0];

                int temp;
                // An interval or count that fails to parse stays 0.
                if(Int32.TryParse(hbtData[1],out temp))
                    hbt.Interval = temp;

                hbt.Status = hbtData[2];

                if (Int32.TryParse(hbtData[3], out temp))
                    hbt.Count = temp;
            }
            catch { }

            return hbt;
        }
    }
}
