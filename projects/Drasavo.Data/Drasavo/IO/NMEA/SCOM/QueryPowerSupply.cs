/*
 * Sends GPI with an empty payload. The reply constructor reads bits 7 and 6 of the first payload
 * byte, through the base GetBit, into two flags. Status and the Boolean helpers map those flags to
 * power-supply states.
 */
using Drasavo.IO.NMEA.IEC61162;
using System;

namespace Drasavo.IO.NMEA.SCOM
{
    public class QueryPowerSupply : Command
	{
		public const string ID = "GPI";

        private bool PowerstatusPri { get; set; }
        private bool PowerstatusSec { get; set; }

        public SCOMPowerEnum Status()
        {
           if (PowerstatusPri == false && PowerstatusSec == false)
               return SCOMPowerEnum.AC_ON_DC_OFF;
           if (PowerstatusPri == false && PowerstatusSec == true)
               return SCOMPowerEnum.AC_OFF_DC_ON_MoreThan17v;
           if (PowerstatusPri == true && PowerstatusSec == false)
               return SCOMPowerEnum.AC_ON_DC_ON_LessThan_17v;
           if (PowerstatusPri == true && PowerstatusSec == true)
               return SCOMPowerEnum.AC_ON_DC_ON_MoreThan_17v;

           return SCOMPowerEnum.AC_ON_DC_ON_MoreThan_17v;
        }

		public QueryPowerSupply()
            :base(ID, new byte[0])
		{
		}

		public QueryPowerSupply(Message raw)
			: base(raw)
		{
			// Replies are not checked with Ack.IsCorrect. An empty payload leaves both flags
			// false, so Status gives AC_ON_DC_OFF and AC_ON gives true.
			if (Payload.Length > 0)
			{
				PowerstatusPri = (GetBit(Payload[0], 7) == 1);
				PowerstatusSec = (GetBit(Payload[0], 6) == 1);
			}
		}

		public int Value { get; private set; }

		public Boolean  IsOn24VoltSupplyOnly()
		{
			return !PowerstatusPri && PowerstatusSec;
		}

		public Boolean  DC24VoltsNotPresent()
		{
			return !PowerstatusSec;
		}

		public Boolean  AC_ON()
		{
            // False only when the primary flag is clear and the secondary is set, which is exactly
            // the case where IsOn24VoltSupplyOnly is true.
            return (!PowerstatusPri && !PowerstatusSec) || PowerstatusPri;
		}
	}
}
