/*
 * Builds the payload-free MAN command through the ID-only base constructor.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class ManufacturerId : Command
	{
		public const string ID = "MAN";

		public ManufacturerId()
			: base(ID)
		{
		}

	}
}
