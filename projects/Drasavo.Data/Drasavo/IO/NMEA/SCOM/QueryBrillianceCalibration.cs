/*
 * Sends CAL with '?' (byte 63) as a query. The reply constructor throws ArgumentException unless
 * Ack.IsCorrect accepts the reply, and then takes payload byte 0 as CalibrationValue.
 */
using Drasavo.IO.NMEA.IEC61162;
using System;

namespace Drasavo.IO.NMEA.SCOM
{
    public class QueryBrillianceCalibration : Command
	{
		public const string ID = "CAL";

		public QueryBrillianceCalibration()
            :base(ID, new byte[] { Convert.ToByte('?') })
		{
		}

		public QueryBrillianceCalibration(Message raw)
			: base(raw)
		{
			if (!Ack.IsCorrect(raw, ID))
				throw new ArgumentException("Raw message is not a brilliance calibration query response", "raw");

			CalibrationValue = raw.Payload[0];
		}

		public int CalibrationValue { get; private set; }
	}
}
