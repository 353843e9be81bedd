using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// A maritime safety information item along a line, or an area when IsCLosed (the first
    /// position is then repeated at the end).
    /// </summary>
    public class MsiPolyLine : IMsiPolyLine
    {
        public string Name { get; set; }

        public string Msg { get; set; }

        public GeogPositionCollection Positions { get; } = new GeogPositionCollection();

        public GBounds Bounds { get; set; }

        public bool IsCLosed { get; set; }
    }
}
