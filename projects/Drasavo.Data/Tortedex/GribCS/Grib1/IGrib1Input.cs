namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// an interface for implementing An Indexer for a GRIB 1 dataset.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("34DA7EEF-D052-4b8b-8F00-8D91CE2FD3A1")]
    public interface IGrib1Input
    {
        /// <summary>
        /// version of the GRIB file this is from
        /// </summary>
        int Edition { get; }

        /// <summary>
        /// number of products in file
        /// </summary>
        int ProductsCount { get; }

        /// <summary>
        /// number of records in file
        /// </summary>
        int RecordsCount { get; }

        /// <summary>
        /// gets a GRIB message 
        /// </summary>
        /// <param name="idx">position of record</param>
        /// <returns>an IGrib1Record object</returns>
        IGrib1Record GetRecord(int idx);

        /// <summary>
        /// Returns the product at position idx in the list built by scan with getProducts true; the
        /// range of idx follows ProductsCount.
        /// </summary>
        IGrib1Product GetProduct(int idx);

        /// <summary>
        /// creates a list of products or records (depending on the parameters passed) in the file.
        /// </summary>
        /// <param name="getProducts">if true, builds a list of products in the file, otherwise builds a list of records</param>
        /// <param name="oneRecord">if true, only adds one since they all have the same GDS</param>
        void scan(bool getProducts, bool oneRecord);

        /// <summary>
        /// set the file to read
        /// </summary>
        /// <param name="filename"></param>
        void setFilename(string filename);

        /// <summary>
        /// close the file
        /// </summary>
        void closeFile();
        /// <summary>
        /// Value that stands in the unpacked data for grid points with no value, so callers can
        /// tell them apart from real readings.
        /// </summary>
        float MissingValue
        {
            get;
        }
    }
}
