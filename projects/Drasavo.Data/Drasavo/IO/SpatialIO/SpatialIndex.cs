/*
 * Holds a content description and the entries, whether read by IndexIO.Read or passed in by the
 * caller; Info and Entries return exactly what the constructor received.
 */
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SpatialIO
{
    /// <summary>
    /// An immutable in-memory spatial index: the entries and what they describe.
    /// </summary>
    public class SpatialIndex : ISpatialIndex
    {
        private readonly IContentInfo info;
        private readonly IndexEntry[] entries;

        /// <summary>
        /// Only GeometryCount is filled here; the other content fields keep their default zero
        /// values.
        /// </summary>
        public SpatialIndex(IndexEntry[] entries)
            : this(new ContentInfo() { GeometryCount = entries.Length }, entries)
        {
        }

        public SpatialIndex(IContentInfo info, IndexEntry[] entries)
        {
            this.info = info;
            this.entries = entries;
        }

        public IContentInfo Info
        {
            get { return info; }
        }

        public IndexEntry[] Entries
        {
            get { return entries; }
        }
    }
}
