namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Interface for Mariner Specified Info objects
    /// Reping any geographic location or area defined by the mariner
    /// </summary>
    public interface IMsi
    {

        /// <summary>
        /// Name of point tyhatg represents the returning location or area
        /// </summary>
        string Name
        {
            // Identifies the point or area being reported.
            get;
            set;
        }

        /// <summary>
        /// The message to send across to the display
        /// </summary>
        string Msg
        {
            get;
            set;
        }
    }
}
