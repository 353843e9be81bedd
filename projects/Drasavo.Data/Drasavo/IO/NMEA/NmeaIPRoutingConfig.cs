/*
 * Holds network routing settings for NMEA sensors: each item pairs the sensor mapping it inherits
 * with a device name, address, port and IP protocol. The collection is a thin wrapper over a list
 * that callers fill with Add and read back by enumeration, in insertion order.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.IO.NMEA
{
    [Serializable]
    public class NmeaIPRoutingConfigItem : NmeaSensorRoutingConfig
    {
        public string DeviceName;
        /// <summary>
        /// Address starts with a fixed default, while Port stays 0 and IPProtocol stays at its enum
        /// default until assigned.
        /// </summary>
        public string Address = "238.0.0.1";
        public int Port;
        public IPProtocol IPProtocol;
    }

    [Serializable]
    public class NmeaIPRoutingConfigCollection : IEnumerable<NmeaIPRoutingConfigItem>
    {
        List<NmeaIPRoutingConfigItem> configList = new List<NmeaIPRoutingConfigItem>();

        public void Add(Object o)
        {
            // Null and objects of any other type fail the is test and are dropped without error.
            if (o is NmeaIPRoutingConfigItem)
            {
                NmeaIPRoutingConfigItem tItem = o as NmeaIPRoutingConfigItem;
                Add(tItem);
            }
        }
        public void Add(NmeaIPRoutingConfigItem item)
        {
            configList.Add(item);
        }
        public void Clear()
        {
            configList.Clear();
        }
        public IEnumerator<NmeaIPRoutingConfigItem> GetEnumerator()
        {
            return (IEnumerator<NmeaIPRoutingConfigItem>)configList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return configList.GetEnumerator();
        }
    }
}
