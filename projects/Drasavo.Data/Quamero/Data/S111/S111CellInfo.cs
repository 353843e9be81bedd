namespace Quamero.Data.S111
{
    /// <summary>
    /// Cell Information Class for S111 Products
    /// </summary>
    /// <seealso cref="Quamero.Data.S100.S100CellInfo" />
    public class S111CellInfo : Quamero.Data.S100.S100CellInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="S111CellInfo"/> class.
        /// </summary>
        /// <param name="ds">The hdf5 file Dataset.</param>
        /// <param name="baseFileName">Name of the base file.</param>
        public S111CellInfo(Quamero.Data.S100.S100_DatasetDiscovery ds, string baseFileName) : base(ds, baseFileName)
        {

        }
    }
}
