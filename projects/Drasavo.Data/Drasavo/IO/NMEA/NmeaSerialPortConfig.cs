/*
 * Holds serial-port settings for NMEA sensors and the shared base class that maps a routing entry
 * to a sensor. NmeaSerialPortConfigCollection wraps a list in the same way as the IP routing
 * collection. Add filters by type, Clear empties the list, and enumeration yields items in
 * insertion order.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Drasavo.IO.NMEA
{
    [Serializable]
    public class NmeaSerialPortConfigCollection : IEnumerable<NmeaSerialPortConfig>
    {
        List<NmeaSerialPortConfig> nmeaSerialPortConfigList = new List<NmeaSerialPortConfig>();

        public void Add(Object o)
        {
            // Null or any other type is ignored silently rather than rejected.
            if (o is NmeaSerialPortConfig)
            {
                NmeaSerialPortConfig tItem = o as NmeaSerialPortConfig;
                Add(tItem);
            }
        }
        public void Add(NmeaSerialPortConfig item)
        {
            nmeaSerialPortConfigList.Add(item);
        }
        public void Clear()
        {
            nmeaSerialPortConfigList.Clear();
        }
        public IEnumerator<NmeaSerialPortConfig> GetEnumerator()
        {
            return (IEnumerator<NmeaSerialPortConfig>)nmeaSerialPortConfigList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return nmeaSerialPortConfigList.GetEnumerator();
        }
    }

    public class NmeaSensorRoutingConfig
    {
        /// <summary>
        /// Entries start as unKnown until a sensor is assigned, for both serial and IP routing
        /// items.
        /// </summary>
        public NmeaSensor SensorMapping = NmeaSensor.unKnown;
    }

    [Serializable]
    public class NmeaSerialPortConfig : NmeaSensorRoutingConfig
    {
        public string Name;
        /// <summary>
        /// The defaults describe a 4800 baud port with 8 data bits and one stop bit. Parity is left
        /// at its enum default, which in System.IO.Ports is None.
        /// </summary>
        public int BaudeRate = 4800;
        public Parity Parity;
        public int Bits = 8;
        public StopBits StopBits = StopBits.One;
    }
}
