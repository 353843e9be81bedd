/*
 * Builds BRM from one byte of value, so 256 wraps to 0.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class SetBackLightMaximum : Command
	{
		public const string ID = "BRM";

		public SetBackLightMaximum(int value)
            :base(ID, new byte[] { (byte)value })
		{

		}
	}
}
