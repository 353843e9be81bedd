/*
 * Builds BZZ with one payload byte: 0xFF to enable, 0x00 to disable.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class Buzzer : Command
	{
		public const string ID = "BZZ";

		public Buzzer(bool enable)
            :base(ID, new byte[] { enable? (byte)0xFF : (byte)0x00 })
		{
			
		}
	}
}
