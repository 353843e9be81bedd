/*
 * Builds the sensor rows of the system configuration report: one row per sensor kind from its
 * enabled, CRC and time-out settings, then one row for the IEC 61162-450 identity and multicast
 * group.
 */
using Drasavo.Data.ENC.WebApiModel;
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// The sensor settings as device/configuration pairs for the system configuration report.
    /// </summary>
    public partial class RouterConfig
    {
        public List<SystemConfiguration> GetsSystemConfiguration()
        {
            List<SystemConfiguration> list = new List<SystemConfiguration>();
            // The order of these calls is the order of the rows in the report.
            list.Add(Item("GNSS", GPSEnabled, GNSSCrcEnabled, GNSSSignalTimeout));
            list.Add(Item("GNSS 2", GPS2Enabled, GNSS2CrcEnabled, GNSS2SignalTimeout));
            list.Add(Item("Gyro", GyroEnabled, GyroCrcEnabled, GyroSignalTimeout));
            list.Add(Item("Log", LogEnabled, LogCrcEnabled, LogSignalTimeout));
            list.Add(Item("Echo Sounder", EchoSounderEnabled, EchoCrcSounderEnabled, EchoSounderSignalTimeout));
            list.Add(Item("Anemometer", AnemometerEnabled, AnemometerCrcEnabled, AnemometerSignalTimeout));
            // AIS and ARPA have no signal time-out setting, so their target-lost seconds are
            // reported in the time-out column.
            list.Add(Item("AIS", AisEnabled, AisCrcEnabled, AisTargetLostSeconds));
            list.Add(Item("ARPA", ARPAEnabled, ARPACrcEnabled, ARPATargetLostSeconds));
            // NAVTEX has no time-out setting, so its row always reads "time-out 0 s".
            list.Add(Item("NAVTEX", NavTexEnabled, NavTexCrcEnabled, 0));
            list.Add(new SystemConfiguration() { Device = "IEC 61162-450", Configuration = string.Format("SFI {0}, multicast {1}", GetSrcID(), MulticastAddress) });
            return list;
        }

        private static SystemConfiguration Item(string device, bool enabled, bool crc, int timeout)
        {
            // Example: enabled, CRC off and a time-out of 10 give "Enabled, CRC off, time-out 10
            // s".
            return new SystemConfiguration()
            {
                Device = device,
                Configuration = string.Format("{0}, CRC {1}, time-out {2} s", enabled ? "Enabled" : "Disabled", crc ? "on" : "off", timeout)
            };
        }
    }
}
