using Drasavo.IO.Spatial;

namespace Drasavo.IO.SpatialIO
{
    /// <summary>
    /// What a spatial store holds: its bounds, geometry count and scale range.
    /// </summary>
    public class ContentInfo : IContentInfo
    {
        public uint Version { get; set; }
        public uint ContentSRID { get; set; }
        public int LayerLevel { get; set; }
        public uint MinimumScale { get; set; }
        public uint MaximumScale { get; set; }
        public int GeometryCount { get; set; }
        public GBounds ContentBounds { get; set; }
    }
}
