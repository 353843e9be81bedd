/*
 * Plain holder for one vessel's identity, position, motion and voyage fields.
 * Vessel.ConvertToAisVessel fills only some of them and leaves the rest at their defaults.
 */
using System;

namespace Drasavo.OEM.DataModel
{
    public class AisVessel
    {
        public string MMSI { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double COG { get; set; }
        public double SOG { get; set; }
        public double HDG { get; set; }
        public string VesselName { get; set; }
        public string Destination { get; set; }
        public string ImoNumber { get; set; }
        public int NavStat { get; set; }
        public string CallSign { get; set; }
        public int MsgType { get; set; }
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        /// <summary>
        /// Single precision, so Vessel's double Draught is cast down when converted.
        /// </summary>
        public float Draught { get; set; }
        public DateTime ETA { get; set; }
        public DateTime Received { get; set; }
    }
}
