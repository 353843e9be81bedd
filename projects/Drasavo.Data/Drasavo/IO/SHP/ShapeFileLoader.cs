/*
 * Turns a shape data file into calls on an ISpatialBuilder, guided by a spatial index.
 * Construction reads a cached index file. If that fails, it builds the index with
 * ShapeFileReader.BuildIndex and, when CacheIndexFiles is set, writes it to the index path. Each
 * load call picks index entries: all of them, by number, by id, or by a bounding-box test against
 * a point, line or area. For each entry the builder's StartGeometry decides whether to go on, and
 * only accepted entries are read from a ShapeFileReader and sent out as a point, line or polygon.
 */
using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;
using System.IO;
using System.Linq;
using Drasavo.IO.SpatialIO;

namespace Drasavo.IO.SHP
{
    /// <summary>
    /// A Loader that feeds ShapeFileReader information from a shp file derived index
    /// into an ISpatialBuilder instance.
    /// </summary>
    public class ShapeFileLoader : ISpatialLoader
    {
        #region private objects
        private string shapePath;
        private ISpatialBuilder sBuilder;
        private SpatialIndex sIndex;
        #endregion

        #region constructors
        public ShapeFileLoader(string basePath)
        {
            string iPath = null;
            string dPath = null;

            // An existing file is taken as the data file, and its index path changes the
            // extension, so data/roads.shp pairs with data/roads.jsi. Any other path is treated as
            // a folder holding files named .jsg and .jsi.
            if (File.Exists(basePath))
            {
                dPath = basePath;
                iPath = Path.ChangeExtension(basePath, ".jsi");
            }
            else
            {
                //Set default file names:
                dPath = Path.Combine(basePath, ".jsg");
                iPath = Path.Combine(basePath, ".jsi");
            }
            Initialise(iPath, dPath);
        }

        public ShapeFileLoader(string indexPath,
                        string dataPath)
        {
            Initialise(indexPath, dataPath);
        }
        #endregion

        /// <summary>
        /// Parameter to control whether index files are saved to (cached on) disk in the same folder
        /// as the spatial data it has been calculated for.  The index is always created in memory,
        /// only the saving of the index file is controlled by this property
        /// </summary>
        public static bool CacheIndexFiles = true;

        #region ISpatialLoader Members

        /// <summary>
        /// The ISpatialBuilder instance that is used to construct spatial objects while loading
        /// </summary>
        public ISpatialBuilder SpatialBuilder
        {
            set { sBuilder = value; }
            get { return sBuilder; }
        }

        public ISpatialIndex Index
        {
            get { return sIndex; }
        }

        /// <summary>
        /// Loads the entire contents of the spatial storage using the contained ISpatialBuilder instance
        /// </summary>
        public void Load()
        {
            // Passes every entry to the enumerable overload, so the data file is opened once for
            // the whole load.
            LoadByIndex(sIndex, sIndex.Entries);
        }

        /// <summary>
        /// Loads the entry at the given number in the internal index, using the containted ISpatialBuilder instance
        /// </summary>
        /// <param name="index"></param>
        /// <param name="entryNumber"></param>
        /// <remarks>
        /// As the number parameter refers to the entry in the internal index, it should always be a value between 0 and 
        /// the maximum number of entries in the stored data.
        /// 
        /// It is expected that this would be used in preference to the identifier obtained from the index attribute
        /// </remarks>
        public void LoadByIndex(ISpatialIndex index, int entryNumber)
        {
            if (sBuilder == null)
                throw new InvalidOperationException("SpatialBuilder property must be defined before loading can start");

            // The entry is looked up in this loader's own sIndex; the index argument is not read.
            // An entryNumber outside the list makes the indexer throw.
            IndexEntry entry = sIndex.Entries[entryNumber];
            // A false return skips the entry before the data file is opened.
            if (!sBuilder.StartGeometry(entry.geometryType, entry.id, entry.bounds))
                return;

            using (ShapeFileReader reader = new ShapeFileReader())
            {
                reader.OpenFile(sIndex, shapePath);
                reader.SelectRecord(entryNumber);
                OutputSpatial(reader, entry);
            }
        }

        /// <summary>
        /// Loads the entries at the given numbers in the internal index, using the containted ISpatialBuilder instance
        /// </summary>
        /// <param name="index"></param>
        /// <param name="entryNumbers"></param>
        public void LoadByIndex(ISpatialIndex index, IEnumerable<int> entryNumbers)
        {
            if (sBuilder == null)
                throw new InvalidOperationException("SpatialBuilder property must be defined before loading can start");

            // The reader opens on the first entry the builder accepts, and the same reader then
            // serves all later entries. If every entry is rejected, the file is never opened.
            bool first = true;
            using (ShapeFileReader reader = new ShapeFileReader())
            {
                foreach (int entryNumber in entryNumbers)
                {
                    IndexEntry entry = sIndex.Entries[entryNumber];
                    if (sBuilder.StartGeometry(entry.geometryType, entry.id, entry.bounds))
                    {
                        if (first)
                        {
                            reader.OpenFile(sIndex, shapePath);
                            first = !first;
                        }
                        reader.SelectRecord(entryNumber);
                        OutputSpatial(reader, entry);
                    }
                }
            }
        }

        public void LoadByIndex(ISpatialIndex index, IndexEntry entry)
        {
            if (sBuilder == null)
                throw new InvalidOperationException("SpatialBuilder property must be defined before loading can start");

            if (!sBuilder.StartGeometry(entry.geometryType, entry.id, entry.bounds))
                return;
            using (ShapeFileReader reader = new ShapeFileReader())
            {
                reader.OpenFile(sIndex, shapePath);
                // The record is located by the entry's stored offset and size rather than by its
                // entry number.
                reader.SelectRecord(entry.offset, entry.size);
                OutputSpatial(reader, entry);
            }
        }

        public void LoadByIndex(ISpatialIndex index, IEnumerable<IndexEntry> entries)
        {
            if (sBuilder == null)
                throw new InvalidOperationException("SpatialBuilder property must be defined before loading can start");

            using (ShapeFileReader reader = new ShapeFileReader())
            {
                bool first = true;

                foreach (IndexEntry entry in entries)
                {
                    if (sBuilder.StartGeometry(entry.geometryType, entry.id, entry.bounds))
                    {
                        if (first)
                        {
                            reader.OpenFile(sIndex, shapePath);
                            first = false;
                        }
                        reader.SelectRecord(entry.offset, entry.size);
                        OutputSpatial(reader, entry);
                    }
                }
            }
        }

        public void LoadByID(ulong id)
        {
            // Where is lazy, so the scan over all entries runs inside LoadByIndex. Every entry
            // with a matching id is loaded, and an id with no entries loads nothing.
            IEnumerable<IndexEntry> entries = sIndex.Entries.Where<IndexEntry>(delegate(IndexEntry entry) { return (entry.id == id); });
            LoadByIndex(sIndex, entries);
        }

        public void LoadByPoint(GPoint point)
        {
            // Only the entry's bounding box is tested. A geometry whose box contains the point is
            // loaded even when its outline does not contain it.
            IEnumerable<IndexEntry> entries = sIndex.Entries.Where<IndexEntry>(delegate(IndexEntry entry) { return (entry.bounds.Contains(point)); });
            LoadByIndex(sIndex, entries);
        }

        public void LoadByLine(GPoint start, GPoint end)
        {
            if (sBuilder == null)
                throw new InvalidOperationException("SpatialBuilder property must be defined before loading can start");
            IEnumerable<IndexEntry> entries = sIndex.Entries.Where<IndexEntry>(delegate(IndexEntry entry) { return (entry.bounds.Intersects(start, end)); });
            LoadByIndex(sIndex, entries);
        }

        public void LoadByArea(GBounds area)
        {
            if (sBuilder == null)
                throw new InvalidOperationException("SpatialBuilder property must be defined before loading can start");
            IEnumerable<IndexEntry> entries = sIndex.Entries.Where<IndexEntry>(delegate(IndexEntry entry) { return (entry.bounds.Intersects(area)); });
            LoadByIndex(sIndex, entries);
        }

        #endregion

        #region helper methods

        /// <summary>
        /// shapePath is set first because CreateIndexFile builds from it. A cached index that
        /// throws while being read is discarded and rebuilt. Any other failure, including a null
        /// built index, is rethrown as a SpatialException naming the data path.
        /// </summary>
        private void Initialise(string indexPath, string dataPath)
        {
            shapePath = dataPath;
            try
            {
                if (File.Exists(indexPath))
                {
                    try
                    {
                        sIndex = IndexIO.Read(indexPath);

                    }
                    catch
                    {
                        sIndex = null;
                    }
                }

                if (sIndex == null)
                {
                    CreateIndexFile(dataPath);
                    if (ShapeFileLoader.CacheIndexFiles)
                    {
                        // The built index is written only when the static CacheIndexFiles flag is
                        // true. The in-memory index is used either way.
                        IndexIO.Write(sIndex, StructureIOStream.OpenWrite(indexPath));
                    }
                }
            }
            catch (Exception e)
            {
                throw new SpatialException("Error processing shape file for " + shapePath, e);
            }
        }

        private void CreateIndexFile(string indexPath)
        {
            // Built from the shapePath field; the method's argument is not used.
            sIndex = ShapeFileReader.BuildIndex(shapePath);
            if (sIndex == null)
                throw new SpatialException("Unable to process shape file: " + shapePath);
        }

        /// <summary>
        /// Point data comes first. If the reader holds any point, only the first one is sent, and
        /// shapes are not checked. Each list is cleared after use so it is empty before the reader,
        /// which the multi-entry overloads reuse, selects the next record.
        /// </summary>
        private void OutputSpatial(ShapeFileReader reader, IndexEntry entry)
        {
            //Test data for point:
            if (reader.Points.Count > 0)
            {
                sBuilder.NewPoint(entry.id, reader.Points[0]);
                reader.Points.Clear();
                return;
            }

            //Test data for shapes:
            if (reader.Shapes.Count > 0)
            {
                // The index entry's geometryType decides the output, not the shape's own type.
                // Curve types are sent as lines and Polygon as a polygon. Point throws
                // InvalidDataException, and Area or any other value throws SpatialException.
                switch (entry.geometryType)
                {
                    case SpatialType.Point:
                        throw new InvalidDataException("PointEntry detected in entry pointed to by " +
                            entry.geometryType + " index entry");
                    case SpatialType.PolyLine:
                    case SpatialType.PiecewiseBezier:
                    case SpatialType.UniformBSpline:
                    case SpatialType.NURB:
                        OutputLine(reader.Shapes[0], entry);
                        break;
                    case SpatialType.Polygon:
                        OutputPolygon(reader.Shapes[0], entry);
                        break;
                    case SpatialType.Area:
                    default:
                        throw new SpatialException("Unsupported geometry type " + entry.geometryType);
                }
                reader.Shapes.Clear();
            }
        }

        private void OutputLine(Shape line, IndexEntry entry)
        {
            // If the builder declines, FinishGeometry is not called for this entry. All points are
            // sent as one line, whatever parts the shape has.
            if (!sBuilder.SetLineData(line.Points.Length, null))
                return;
            sBuilder.AddLinePoints(line.Points);
            sBuilder.FinishGeometry();
        }

        private void OutputPolygon(Shape polygon, IndexEntry entry)
        {
            // Always declares one ring and sends every point into it, so a shape with several
            // parts arrives as a single ring. The loop runs once, with i = 0.
            if (!sBuilder.SetPolygonData(1))
                return;
            for (int i = 0; i < 1; i++)
            {
                sBuilder.StartPolygonLine(i, polygon.Points.Length);
                sBuilder.AddPolygonLinePoints(polygon.Points);
                sBuilder.FinishPolygonLine();
            }
            sBuilder.FinishGeometry();
        }
        #endregion
    }
}
