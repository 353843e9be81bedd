namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Defines the interface for the GRIB 2 Grid Definition Section (GDS, section 3). For the
    /// latitude/longitude grids the grid is handed on with row 0 in the south and column 0 in the
    /// west: La1/Lo1 name that first point and Dx/Dy are positive steps, whatever the scanning
    /// mode of the file (IGrib2Data.getData orders the values the same way).
    /// </summary>
    public interface IGrib2GridDefinitionSection
    {
        /// <summary>
        /// Grid definition template number (table 3.1).
        /// </summary>
        int Gdtn { get; }

        string Name { get; }

        int NumberPoints { get; }

        int Shape { get; }

        string getShapeName();

        int Nx { get; }

        int Ny { get; }

        double Angle { get; }

        float La1 { get; }

        float Lo1 { get; }

        float La2 { get; }

        float Lo2 { get; }

        float Dx { get; }

        float Dy { get; }

        /// <summary>
        /// Number of parallels between a pole and the equator (Gaussian grids); 0 otherwise.
        /// </summary>
        int N { get; }

        int Resolution { get; }

        int ScanMode { get; }
    }
}
