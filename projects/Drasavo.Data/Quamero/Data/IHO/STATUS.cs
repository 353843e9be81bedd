using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 STATUS attribute.
    /// </summary>
    public enum STATUS
    {
        /// <summary>
        /// Unset.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Permanent.
        /// </summary>
        [EnumDisplayString(DisplayString = "Permanent")]
        Permanent = 1,
        /// <summary>
        /// Occasional.
        /// </summary>
        [EnumDisplayString(DisplayString = "Occasional")]
        Occasional = 2,
        /// <summary>
        /// Recommended.
        /// </summary>
        [EnumDisplayString(DisplayString = "Recommended")]
        Recommended = 3,
        /// <summary>
        /// Not in use.
        /// </summary>
        [EnumDisplayString(DisplayString = "Not in use")]
        NotInUse = 4,
        /// <summary>
        /// Periodic/intermittent.
        /// </summary>
        [EnumDisplayString(DisplayString = "Periodic/intermittent")]
        PeriodicIntermittent = 5,
        /// <summary>
        /// Reserved.
        /// </summary>
        [EnumDisplayString(DisplayString = "Reserved")]
        Reserved = 6,
        /// <summary>
        /// Temporary.
        /// </summary>
        [EnumDisplayString(DisplayString = "Temporary")]
        Temporary = 7,
        /// <summary>
        /// Private.
        /// </summary>
        [EnumDisplayString(DisplayString = "Private")]
        Private = 8,
        /// <summary>
        /// Mandatory.
        /// </summary>
        [EnumDisplayString(DisplayString = "Mandatory")]
        Mandatory = 9,
        /// <summary>
        /// Destroyed/ruined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Destroyed/ruined")]
        DestroyedRuined = 10,
        /// <summary>
        /// Extinguished.
        /// </summary>
        [EnumDisplayString(DisplayString = "Extinguished")]
        Extinguished = 11,
        /// <summary>
        /// Illuminated.
        /// </summary>
        [EnumDisplayString(DisplayString = "Illuminated")]
        Illuminated = 12,
        /// <summary>
        /// Historic.
        /// </summary>
        [EnumDisplayString(DisplayString = "Historic")]
        Historic = 13,
        /// <summary>
        /// Public.
        /// </summary>
        [EnumDisplayString(DisplayString = "Public")]
        Public = 14,
        /// <summary>
        /// Synchronized.
        /// </summary>
        [EnumDisplayString(DisplayString = "Synchronized")]
        Synchronized = 15,
        /// <summary>
        /// Watched.
        /// </summary>
        [EnumDisplayString(DisplayString = "Watched")]
        Watched = 16,
        /// <summary>
        /// Un-watched.
        /// </summary>
        [EnumDisplayString(DisplayString = "Un-watched")]
        UnWatched = 17,
        /// <summary>
        /// Existence doubtful.
        /// </summary>
        [EnumDisplayString(DisplayString = "Existence doubtful")]
        ExistenceDoubtful =18,

        // --- other names the parts use for these codes (codes above 1000: no S-57 code is known for the name)
        [EnumDisplayString(DisplayString = "Occasional")]
        OCCAS = Occasional,
        [EnumDisplayString(DisplayString = "Private")]
        PRIV = Private,
        [EnumDisplayString(DisplayString = "Temporary")]
        TEMP = Temporary,
        RADAR = 1001,
        RETRIEVED = 1002,
    }
}
