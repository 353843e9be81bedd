using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 QUAPOS attribute.
    /// </summary>
    public enum QUAPOS : byte
    {
        /// <summary>
        /// Not Set.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = 0,
        /// <summary>
        /// Surveyed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Surveyed")]
        Surveyed = 1,
        /// <summary>
        /// Unsurveyed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Unsurveyed")]
        Unsurveyed = 2,
        /// <summary>
        /// Inadequately surveyed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Inadequately surveyed")]
        InadequatelySurveyed = 3,
        /// <summary>
        /// Approximate. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Approximate")]
        Approximate = 4,
        /// <summary>
        /// Position doubtful. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Position doubtful")]
        PositionDoubtful = 5,
        /// <summary>
        /// Unreliable. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Unreliable")]
        Unreliable = 6,
        /// <summary>
        /// Reported not surveyed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Reported not surveyed")]
        ReportedNotSurveyed = 7,
        /// <summary>
        /// Reported not confirmed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Reported not confirmed")]
        ReportedNotConfirmed = 8,
        /// <summary>
        /// Estimated. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Estimated")]
        Estimated = 9,
        /// <summary>
        /// Precisely known. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Precisely known ")]
        PreciselyKnown = 10,
        /// <summary>
        /// Calculated.
        /// </summary>
        [EnumDisplayString(DisplayString = "Calculated")]
        Calculated = 11
    }
}
