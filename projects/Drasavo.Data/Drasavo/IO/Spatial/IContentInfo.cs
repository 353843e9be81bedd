namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Common interface for content/geometry file Info 
    /// </summary>
    public interface IContentInfo
    {
        /// <summary>
        /// Content file version
        /// </summary>
        uint Version
        {
            // Version of the content file format.
            get;
        }

        /// <summary>
        /// Spatial reference system identifier (How the  content/geometry relates to the earths surface).
        /// Currently assummes WGS84.
        /// </summary>
        uint ContentSRID
        {
            // Content spatial reference, assumed to be WGS84.
            get;
        }

        /// <summary>
        /// Content/geometry stacking order for display
        /// </summary>
        int LayerLevel
        {
            // Higher or lower values set the order in which layers stack.
            get;
        }

        /// <summary>
        /// Minimum viewing display scale for the content/geometry
        /// </summary>
        uint MinimumScale
        {
            // MinimumScale and MaximumScale together set the scale range at which content is
            // shown.
            get;
        }

        /// <summary>
        /// Maximum viewing display scale for the content/geometry
        /// </summary>
        uint MaximumScale
        {
            get;
        }

        /// <summary>
        /// Count of geometry elements in content/geometry file
        /// </summary>
        int GeometryCount
        {
            // Count of geometry elements held in the file.
            get;
        }

        /// <summary>
        /// Content boubnds the contents/geometry
        /// </summary>
        GBounds ContentBounds
        {
            // Bounds covering all content in the file.
            get;
        }
    }
}
