/*
 * Builds the payload-free TYP command through the ID-only base constructor.
 */
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class UnitType : Command
	{
		public const string ID = "TYP";

		public UnitType()
			: base(ID)
		{
		}
	}
}
