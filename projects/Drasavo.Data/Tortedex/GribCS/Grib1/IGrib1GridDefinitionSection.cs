namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// Defines the interface for a GRIB 1 Grid Definition Section (GDS). Latitude/longitude and
    /// Gaussian grids are handed on with row 0 in the south and column 0 in the west, as in GRIB 2.
    /// </summary>
    public interface IGrib1GridDefinitionSection
    {
        /// <summary>
        /// Data representation type (GRIB 1 table 6): 0 latitude/longitude, 4 Gaussian.
        /// </summary>
        int Type { get; }

        int Nx { get; }

        int Ny { get; }

        float La1 { get; }

        float Lo1 { get; }

        float La2 { get; }

        float Lo2 { get; }

        float Dx { get; }

        float Dy { get; }

        int ScanMode { get; }
    }
}
