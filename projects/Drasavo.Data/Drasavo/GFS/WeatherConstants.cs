/*
 * Declares the enumerations used by the weather code: regions, GRIB models, levels, variable
 * filters, and download and processing states. Only WeatherFile has explicit numeric values and
 * display strings.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.GFS
{
    /// <summary>
    /// Values run from 0 to 7, and each member's EnumDisplayString attribute supplies its readable
    /// region label.
    /// </summary>
    public enum WeatherFile
    {
        [EnumDisplayString(DisplayString = "North Atlantic")]
        NorthAtlantic = 0,
        [EnumDisplayString(DisplayString = "South Atlantic")]
        SouthAtlantic = 1,
        [EnumDisplayString(DisplayString = "East Pacific")]
        EastPacific = 2,
        [EnumDisplayString(DisplayString = "West Pacific")]
        WestPacific = 3,
        [EnumDisplayString(DisplayString = "Indian")]
        Indian = 4,
        [EnumDisplayString(DisplayString = "Europe")]
        Europe = 5,        
        [EnumDisplayString(DisplayString = "World")]
        World = 6,
        [EnumDisplayString(DisplayString = "World HighRes")]
        WorldHighRes = 7
        
    }

    public enum GribModel
    {
        GEFS025,
        GEFS050,
        GFS025Hrly,
        GFS025,
        GFS050,
        GFS100,
        GFS_Grid_Wave
    }

    /// <summary>
    /// Member names are GRIB level tokens written with underscores, such as lev_10_m_above_ground.
    /// </summary>
    public enum GribLevel
    {
        all_lev,
        lev_10_m_above_ground,
        lev_mean_sea_level, 
        lev_surface, 
        lev_1_in_sequence, 
        lev_2_in_sequence
    }

    public enum GribFilter
    {
        all_var,
        var_PRMSL,
        var_UGRD,
        var_VGRD,
        var_PRATE,
        var_TMP,
        var_HTSGW,
        var_SWELL,
        var_SWPER,
        var_SWDIR,
        var_DIRPW
    }

    public enum DownloadState
    {
        Initialising,
        DoNext,
        DownLoading,
        Complete
    }

    /// <summary>
    /// It has no access modifier, so unlike the other enums here it is internal to its assembly.
    /// </summary>
    enum ProcessState
    {
        initialising,
        processing,
        ready
    }
}
