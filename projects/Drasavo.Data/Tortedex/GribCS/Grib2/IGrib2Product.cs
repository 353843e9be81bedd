namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// An interface for a product in a GRIB 2 file: one product definition and where it stands.
    /// </summary>
    public interface IGrib2Product
    {
        /// <summary>
        /// Discipline of the message that holds the product (table 0.0).
        /// </summary>
        int Discipline { get; }

        /// <summary>
        /// Parameter category of the product (table 4.1).
        /// </summary>
        int Category { get; }

        /// <summary>
        /// Key of the grid the product is defined on.
        /// </summary>
        string GDSkey { get; }

        /// <summary>
        /// File offset of the product's grid definition section.
        /// </summary>
        long getGdsOffset();

        /// <summary>
        /// File offset of the product's product definition section.
        /// </summary>
        long getPdsOffset();
    }
}
