/*
 * Builds BRI with a value byte; QueryBacklightMinimum sends the same identifier with '?' instead.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class SetBackLightMinimum : Command
	{
		public const string ID = "BRI";

		public SetBackLightMinimum(int value)
			:base(ID, new byte[] { (byte)value })
		{

		}
	}
}
