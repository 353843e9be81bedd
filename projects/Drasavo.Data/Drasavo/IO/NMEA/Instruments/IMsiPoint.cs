using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Interface for Mariner Specified Info objects
    /// Reping any geographic location or area defined by the mariner
    /// </summary>
    public interface IMsiPoint : IMsi
    {
        /// <summary>
        /// Position of the info
        /// </summary>
        GeogPosition Position { get; }
    }
}
