namespace Drasavo.IO.DBF
{
    /// <summary>
    /// The values are the byte codes used for each file type.
    /// </summary>
    public enum DBF_FileType
    {
        /// <summary>
        /// Foxbase
        /// </summary>
        FoxBase = 0x02,

        /// <summary>
        /// dBase IV.
        /// </summary>
        dBASE_IV = 0x03
    }
}
