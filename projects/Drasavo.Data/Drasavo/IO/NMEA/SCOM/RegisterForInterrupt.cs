using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.SCOM
{
    public class RegisterForInterrupt : Command
	{
		public const string ID = "CIP";
		//0x02 External equipment Alarm ON Exception 3
		//0x04 External equipment Alarm OFF
		//0x06 Temperature shut down 2 
		//0x01 Heading Line Red
		//0x08 Power Supply Alarm
		public RegisterForInterrupt()
			: base(ID, GetInterruptConfig())
		{
		}

		/// <summary>
		/// The config includes all the relevant alarms.
		/// </summary>
        private static byte[] GetInterruptConfig()
		{
            // Only the first byte is set: 0x0C, which is 0x08 with 0x04 from the list above.
            return new byte[] { 0x0C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		}
        
        public RegisterForInterrupt(Message raw)
			: base(raw)
		{

		}
	}
}
