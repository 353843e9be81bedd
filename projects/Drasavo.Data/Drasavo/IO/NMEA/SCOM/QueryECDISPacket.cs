/*
 * Sends a payload-free DL?; an accepted acknowledgement's first payload byte, 0–255, becomes
 * PacketCount, and any other reply throws ArgumentException.
 */
using Drasavo.IO.NMEA.IEC61162;
using System;

namespace Drasavo.IO.NMEA.SCOM
{
    public class QueryECDISPacket : Command
	{
		public const string ID = "DL?";

		public QueryECDISPacket()
            :base(ID)
		{
			
		}

		public QueryECDISPacket(Message raw)
			: base(raw)
		{
			if (!Ack.IsCorrect(raw, ID))
				throw new ArgumentException("Raw message is not an ECDIS query acknowledgement", "raw");

			PacketCount = raw.Payload[0];
		}

		public int PacketCount { get; private set; }
	}
}
