using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// Defines the jurisdiction of the data object
    /// </summary>
    public enum JRSDTN
    {
        /// <summary>
        /// Unset is -1 so that no jurisdiction code read from chart data can be mistaken for it.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")] Unset = -1,
        /// <summary>
        /// Values 1 to 3 are the jurisdiction codes themselves, so they must not be renumbered.
        /// </summary>
        [EnumDisplayString(DisplayString = "International")] International = 1,
        [EnumDisplayString(DisplayString = "National")]National = 2,
        [EnumDisplayString(DisplayString = "National sub-division")]
        NationalSubDivision = 3,
    }
}
