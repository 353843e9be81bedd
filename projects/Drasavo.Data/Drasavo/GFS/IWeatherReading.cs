using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    /// <summary>
    /// XML publishing of GFS reading warper interface
    /// </summary>
    public interface IWeatherReading
    {
        /// <summary>
        /// Location
        /// </summary>
        GeogPosition GeogPosition
        {
            // Position the reading applies to.
            get;
        }

        /// <summary>
        /// Readign expressed im human readable terms
        /// </summary>
        string FormattedValue
        {
            // Text for display, not a numeric value.
            get;
        }
    }
}
