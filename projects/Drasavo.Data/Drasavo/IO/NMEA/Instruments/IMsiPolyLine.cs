using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Interface for Mariner Specified Info objects
    /// Reping any geographic location or area defined by the mariner
    /// </summary>
    public interface IMsiPolyLine : IMsi
    {
        /// <summary>
        /// Position of the info
        /// </summary>
        GeogPositionCollection Positions { get; }

        /// <summary>
        /// Bounds can be set separately from Positions.
        /// </summary>
        GBounds Bounds { get; set; }

        /// <summary>
        /// Marks whether the line forms a closed area.
        /// </summary>
        bool IsCLosed { get; set; }
    }
}
