/*
 * Enumerations for download choices: product source, which charts to fetch, weather file scope,
 * interoperability level and east/west hemisphere. Several members carry display strings for
 * user-facing text.
 */
using Drasavo.Quamero.WebApi;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.UI.Utils
{
    /// <summary>
    /// Download product
    /// </summary>
    public enum DownLoadProductEnum
    {
        /// <summary>
        /// An explicit 0 on the first member makes the rest count up from it, so PRIMAR is 1 and
        /// NOAA is 2.
        /// </summary>
        AVCS = 0,
        PRIMAR,
        NOAA
    }
    public enum DownLoadOptionEnum
    {
        NoENC = 0,
        Voyage,
        Permitted,
        All
    }
    public enum DownLoadWeatherFileOption
    {
        /// <summary>
        /// EnumDisplayStringAttribute attaches a label separate from the identifier, so Selected
        /// carries "Selected Only".
        /// </summary>
        [EnumDisplayStringAttribute(DisplayString = "None")]
        None = 0,
        [EnumDisplayStringAttribute(DisplayString = "Selected Only")]
        Selected,
        [EnumDisplayStringAttribute(DisplayString = "All Files (30mb)")]
        All
    }
   
    public enum InterOperablityLevel
    {
        [EnumDisplayStringAttribute(DisplayString = "Level 1")]
        Level1 = 0,
        [EnumDisplayStringAttribute(DisplayString = "Level 2")]
        Level2,
        [EnumDisplayStringAttribute(DisplayString = "Level 3")]
        Level3,
        [EnumDisplayStringAttribute(DisplayString = "Level 4")]
        Level4
    }
    public enum EastWest
    {
        [EnumDisplayStringAttribute(DisplayString = "East")]
        East = 0,
        [EnumDisplayStringAttribute(DisplayString = "West")]
        West
    }
}
