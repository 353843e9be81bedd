namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Extended class B position report (message 19): the position fields of message 18, then the
    /// name (bits 143-262), ship type, dimensions, EPFD, RAIM and DTE.
    /// </summary>
    public class PositionReportClassBExtended : PositionReportClassB
    {
        public PositionReportClassBExtended(byte[] data) : base(data)
        {
        }

        public string VesselName { get { return AISMsg.GetText(data, 143, 20); } }

        public int ShipType { get { return (int)AISMsg.GetBits(data, 263, 8); } }

        public int ToBow { get { return (int)AISMsg.GetBits(data, 271, 9); } }

        public int ToStern { get { return (int)AISMsg.GetBits(data, 280, 9); } }

        public int ToPort { get { return (int)AISMsg.GetBits(data, 289, 6); } }

        public int ToStarBoard { get { return (int)AISMsg.GetBits(data, 295, 6); } }

        public int EPFD { get { return (int)AISMsg.GetBits(data, 301, 4); } }

        public bool IsRAIM { get { return AISMsg.GetBits(data, 305, 1) == 1; } }

        public bool DTE { get { return AISMsg.GetBits(data, 306, 1) == 1; } }
    }
}
