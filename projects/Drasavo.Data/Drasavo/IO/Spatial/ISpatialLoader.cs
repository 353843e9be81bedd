using System.Collections.Generic;

namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Generic spatial loader
    /// </summary>
    public interface ISpatialLoader
    {
        /// <summary>
        /// Spatial builder implementation
        /// </summary>
        ISpatialBuilder SpatialBuilder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the spatial index for the spatial content
        /// </summary>
        ISpatialIndex Index
        {
            get;
        }

        /// <summary>
        /// Loads all the spatial content given an instance
        /// of an old ISpatialBuilder implementation
        /// </summary>
        void Load();

        /// <summary>
        /// Loads a single entry by its position in the index.
        /// </summary>
        void LoadByIndex(ISpatialIndex index, int entryNumber);

        /// <summary>
        /// Loads several entries by their positions.
        /// </summary>
        void LoadByIndex(ISpatialIndex index, IEnumerable<int> entryNumbers);

        /// <summary>
        /// Loads the geometry named by an index entry.
        /// </summary>
        void LoadByIndex(ISpatialIndex index, IndexEntry entry);

        void LoadByIndex(ISpatialIndex index, IEnumerable<IndexEntry> entries);

        /// <summary>
        /// Loads the feature with the given ID.
        /// </summary>
        void LoadByID(ulong id);

        /// <summary>
        /// Given a point, spatial features are loaded.
        /// </summary>
        /// <param name="point">Point to load by</param>
        void LoadByPoint(GPoint point);

        /// <summary>
        /// Loads the features along the line from start to end.
        /// </summary>
        void LoadByLine(GPoint start, GPoint end);

        /// <summary>
        /// Loads the features inside the given area.
        /// </summary>
        void LoadByArea(GBounds area);
    }
}
