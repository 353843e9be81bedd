using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// A maritime safety information item at one position.
    /// </summary>
    public class MsiPoint : IMsiPoint
    {
        public string Name { get; set; }

        public string Msg { get; set; }

        public GeogPosition Position { get; set; }
    }
}
