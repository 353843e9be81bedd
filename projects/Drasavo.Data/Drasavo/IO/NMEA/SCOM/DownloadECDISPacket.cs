/*
 * Requests an ECDIS packet by index via DLN and reads the acknowledged reply as ASCII text.
 */
using Drasavo.IO.NMEA.IEC61162;
using System;
using System.Text;

namespace Drasavo.IO.NMEA.SCOM
{
    public class DownloadECDISPacket : Command
	{
		public const string ID = "DLN";

		public DownloadECDISPacket(int index)
            :base(ID, new byte[] { (byte)index })
		{
		}

		public DownloadECDISPacket(Message raw)
			: base(raw)
		{
			if (!Ack.IsCorrect(raw, ID))
				throw new ArgumentException("Raw message is not an ECDIS packet acknowledgement", "raw");

			// Skips the first two payload bytes; a shorter payload makes GetString throw.
			Packet = Encoding.ASCII.GetString(raw.Payload, 2, raw.Payload.Length - 2);
		}

		public string Packet { get; private set; }
	}
}
