namespace Quamero.SkiaUI.Weather.Animations.Common
{
    /// <summary>
    /// Interface for Animation data header
    /// </summary>
    public interface IAnimationDataHeader
    {
        /// <summary>
        /// x-direction grid length
        /// </summary>
        float Dx
        {
            // Grid spacing along x.
            get; set;
        }

        /// <summary>
        /// y-direction grid length
        /// </summary>
        float Dy
        {
            get; set;
        }

        /// <summary>
        /// Forecast time
        /// </summary>
        int ForecastTime
        {
            // Forecast time as an integer.
            get; set;
        }

        /// <summary>
        /// La1 latitude of first grid point
        /// </summary>
        float La1
        {
            // La1 and Lo1 give the first grid point, while La2 and Lo2 give the last.
            get; set;
        }

        /// <summary>
        /// La2 Latitude of last grid point
        /// </summary>
        float La2
        {
            get; set;
        }

        /// <summary>
        /// Lo1 longitude of first grid point
        /// </summary>
        float Lo1
        {
            get; set;
        }

        /// <summary>
        /// Lo2 longitude of last grid point
        /// </summary>
        float Lo2
        {
            get; set;
        }

        /// <summary>
        /// Nx number of points along the x-axis
        /// </summary>
        int Nx
        {
            // Nx and Ny give the grid size.
            get; set;
        }

        /// <summary>
        /// Ny number of points along the y-axis
        /// </summary>
        int Ny
        {
            get; set;
        }

        /// <summary>
        /// Parameter category and number are numeric codes.
        /// </summary>
        int ParameterCategory
        {
            get; set;
        }

        int ParameterNumber
        {
            get; set;
        }

        /// <summary>
        /// The reference time is held as a string, not a DateTime.
        /// </summary>
        string RefTime
        {
            get; set;
        }
    }
}
