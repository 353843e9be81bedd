namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Class B position report (message 18): SOG bits 46-55, longitude 57-84, latitude 85-111,
    /// COG 112-123, true heading 124-132.
    /// </summary>
    public class PositionReportClassB : AisReport
    {
        public PositionReportClassB(byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Knots, in tenths on the wire.
        /// </summary>
        public double SpeedOverGround { get { return AISMsg.GetBits(data, 46, 10) / 10.0; } }

        public double Longitude { get { return AISMsg.GetSignedBits(data, 57, 28) / 600000.0; } }

        public double Latitude { get { return AISMsg.GetSignedBits(data, 85, 27) / 600000.0; } }

        public double COG { get { return AISMsg.GetBits(data, 112, 12) / 10.0; } }

        /// <summary>
        /// 511 when not available.
        /// </summary>
        public int HeadingTrue { get { return (int)AISMsg.GetBits(data, 124, 9); } }
    }
}
