/*
 * Builds POT with one payload byte: 0xFF enables, 0x00 disables.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class Potentiometer : Command
	{
		public const string ID = "POT";

        public Potentiometer(bool enable)
            : base(ID, new byte[] { enable ? (byte)0xFF : (byte)0x00 })
		{
		}
	}
}
