namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// An interface for implementing a Data for Grib 2 files containing a full Grib 2 dataset.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("B4214382-FEFA-4f33-BF95-93A51F17B4FD")]
    public interface IGrib2Data
    {
        /// <summary>
        /// gets the data for a record if it is there
        /// </summary>
        /// <param name="GdsOffset"> offset of GDS section in file - the grid</param>
        /// <param name="PdsOffset"> offset of PDS Section in file - the parameter</param>
        /// <returns>an array of floats or null, if the data cannot be found</returns>
        float[] getData(long GdsOffset, long PdsOffset);

        /// <summary>
        /// sets the filename for opening the file
        /// </summary>
        void setFilename(string filename);

        /// <summary>
        /// Closes the file opened through setFilename; getData needs the file open, so call this
        /// only after reading is done.
        /// </summary>
        void closeFile();
    }
}
