namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    ///  An interface for implementing a product in a GRIB 1 File
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("286ECFA2-8C78-4b06-B865-7F9B838EA323")]
    public interface IGrib1Product
    {
        /// <summary>
        /// Category of the parameter this product describes; read with Discipline to identify the
        /// field.
        /// </summary>
        int Category { get; }

        /// <summary>
        /// get the offset for Data in a file
        /// </summary>
        /// <returns>offset in file of data section</returns>
        long DataOffset { get; }


        /// <summary>
        /// Discipline of the product, used with Category to identify the parameter.
        /// </summary>
        int Discipline { get; }


        /// <summary>
        /// offset for the end of the record in the file
        /// </summary>
        /// <returns>the record</returns>
        long EndRecordOffset { get; }

        /// <summary>
        /// get the Grid Key string
        /// </summary>
        /// <returns>Grid Key</returns>
        string GDSkey { get; set;  }

        /// <summary>
        /// Product definition section that describes the parameter, level and time of this product.
        /// </summary>
        IGrib1ProductDefinitionSection PDS { get; }
    }

}
