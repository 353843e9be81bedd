using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 MARSYS attribute.
    /// </summary>
    public enum MARSYS
    {
        /// <summary>
        /// Value represents an unset or unknown value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// CM93 Complex - CEVNT.
        /// </summary>
        CM93_COMPLEX = 0,
        /// <summary>
        /// IALA A. 
        /// </summary>
        [EnumDisplayString(DisplayString = "IALA A")]
        IALAA = 1,
        /// <summary>
        /// IALA B. 
        /// </summary>
        [EnumDisplayString(DisplayString = "IALA B")]
        IALAB = 2,
        /// <summary>
        /// Modified US. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Modified US")]
        ModifiedUs = 3,
        /// <summary>
        /// Old US.
        /// </summary>
        [EnumDisplayString(DisplayString = "Old US")]
        OldUS = 4,
        /// <summary>
        /// US intracoastal waterway. 
        /// </summary>
        [EnumDisplayString(DisplayString = "US intracoastal waterway")]
        USIntracoastalWaterway = 5,
        /// <summary>
        /// US uniform state. 
        /// </summary>
        [EnumDisplayString(DisplayString = "US uniform state")]
        USUniformState = 6,
        /// <summary>
        /// US western rivers.
        /// </summary>
        [EnumDisplayString(DisplayString = "US western rivers")]
        USWesternRivers = 7,
        /// <summary>
        /// SIGNI. 
        /// </summary>
        [EnumDisplayString(DisplayString = "SIGNI")]
        Signi = 8,
        /// <summary>
        /// No system. 
        /// </summary>
        [EnumDisplayString(DisplayString = "No system")]
        NoSystem = 9,
        /// <summary>
        /// Other system. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Other system")]
        OtherSystem = 10
    }
}
