using System;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Safety related broadcast (message 14): 6-bit text from bit 40 to the end of the payload.
    /// </summary>
    public class SafetyRelatedBroadcast : AisReport
    {
        public SafetyRelatedBroadcast(byte[] data, DateTime receivedAt)
        {
            this.data = data;
            ReceivedAt = receivedAt;
        }

        public DateTime ReceivedAt { get; private set; }

        public virtual string Text { get { return AISMsg.GetText(data, 40, (data.Length * 8 - 40) / 6); } }
    }
}
