/*
 * Builds BRU with brilliance as one byte, keeping only its low eight bits.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class SetBrilliance : Command
	{
		public const string ID = "BRU";

		public SetBrilliance(int brilliance)
            :base(ID, new byte[] { (byte)brilliance })
		{

		}
	}
}
