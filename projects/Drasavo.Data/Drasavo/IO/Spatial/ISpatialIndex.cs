namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Common interface for spatial content/geometry file index
    /// </summary>
    public interface ISpatialIndex
    {
        /// <summary>
        /// Content header info 
        /// </summary>
        IContentInfo Info
        {
            // Header information for the indexed content.
            get;
        }

        /// <summary>
        /// Index entries for content/geometry
        /// </summary>
        IndexEntry[] Entries
        {
            // One entry per geometry element.
            get;
        }
    }
}
