/*
 * Sends BRI with '?' (byte 63) as a query; a reply that passes Ack.IsCorrect yields its first
 * payload byte, 0–255, as Value.
 */
using Drasavo.IO.NMEA.IEC61162;
using System;

namespace Drasavo.IO.NMEA.SCOM
{
    public class QueryBacklightMinimum : Command
	{
		public const string ID = "BRI";

		public QueryBacklightMinimum()
            : base(ID, new byte[] { Convert.ToByte('?') })
		{
		}

		public QueryBacklightMinimum(Message raw)
			: base(raw)
		{
			if (!Ack.IsCorrect(raw, ID))
				throw new ArgumentException("Raw message is not a query response", "raw");

			Value = raw.Payload[0];
		}

		public int Value { get; private set; }
	}
}
