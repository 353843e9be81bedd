/*
 * Builds BRT; the cast keeps only the low byte, so 300 becomes 44.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class SetBacklightBrightness : Command
	{
		public const string ID = "BRT";

		public SetBacklightBrightness(int brightness)
            :base(ID, new byte[] { (byte)brightness })
		{

		}
	}
}
