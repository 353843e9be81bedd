using System;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Addressed safety related message (message 12): destination MMSI at bits 40-69, 6-bit text
    /// from bit 72.
    /// </summary>
    public class SafetyRelatedMessage : SafetyRelatedBroadcast
    {
        public SafetyRelatedMessage(byte[] data, DateTime receivedAt) : base(data, receivedAt)
        {
        }

        public int DestinationMMSI { get { return (int)AISMsg.GetBits(data, 40, 30); } }

        public override string Text { get { return AISMsg.GetText(data, 72, (data.Length * 8 - 72) / 6); } }
    }
}
