/*
 * Turns the vector records of an IHO ENC data set into spatial objects and keeps a binary index
 * summary for a cell. SpatialFactory walks every vector record and scales raw integer coordinates
 * by the data set's multiplication factors. It links edges to their begin and end nodes by
 * recursing into the records they point to, and registers each result both in its own dictionary
 * and in the data model. Summary holds a fixed header, per-feature bounds, region scales, the
 * underlying-feature lists kept by StaticData, and region polygons. Save and Load handle them in
 * one fixed order: header, scales, bounds entries, static data block, then shapefile polygons.
 */
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;
using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System.IO;
using Drasavo.IO;
using Drasavo.IO.SHP;
using System.Runtime.InteropServices;
using System;
using ShpReader = Drasavo.IO.SHP.ShapeFileReader;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Creates the spatials from the IHO vector records
    /// </summary>
    public class SpatialFactory
    {
        private IHOENCDataModel ihoDataModel;
        private IDataSet dataSet;
        /// <summary>
        /// Stored as the reciprocal of the data set's factor so that scaling is a multiplication;
        /// with a factor of 10000000 a raw x of 123456789 becomes 12.3456789.
        /// </summary>
        private double coordinateMultiplicationFactor;
        /// <summary>
        /// Reciprocal of the sounding factor used for depth values; with a factor of 10 a raw z of
        /// 125 becomes 12.5.
        /// </summary>
        private double soundingMultiplicationFactor;

        public SpatialFactory(IHOENCDataModel ihoDataModel, IDataSet dataSet)
        {
            this.ihoDataModel = ihoDataModel;
            this.dataSet = dataSet;
            this.coordinateMultiplicationFactor = 1.0d / dataSet.CoordinateMultiplicationFactor;
            this.soundingMultiplicationFactor = 1.0d / dataSet.SoundingMultiplicationFactor;
            this.Spatials = new Dictionary<ulong, Spatial>();
        }
        
        public void CreateSpatials()
        {
            // Indexes records by identifier so that edge pointers can find their node records; a
            // duplicate identifier makes ToDictionary throw.
            var dicVectorRecords = dataSet.VectorRecords.ToDictionary(vr => vr.RecordId.RecordIdentifier, vr => vr);

            // Nodes already built while handling an earlier edge are skipped by the check at the
            // start of CreateSpatialObject, so no record is built twice.
            foreach (var vectorRecord in dataSet.VectorRecords)
            {
                CreateSpatialObject(vectorRecord, dicVectorRecords);
            }
        }

        /// <summary>
        /// list of spatials that created by convert IHO Vector records
        /// </summary>
        public Dictionary<ulong, Spatial> Spatials { get; private set; }

        /// <summary>
        /// Builds the spatial for one record, recursing first into the nodes an edge points to,
        /// then copies attributes and scaled coordinates onto it and registers it.
        /// </summary>
        private void CreateSpatialObject(IVectorRecord vectorRecord, Dictionary<ulong, IVectorRecord> vectorRecords)
        {
            Spatial feature = null;
            var recordIdentifier = vectorRecord.RecordId.RecordIdentifier;
            // The record was already built, either earlier in the loop or by recursion from an
            // edge, so it is not built or added again.
            if (Spatials.ContainsKey(recordIdentifier))
            {
                return;
            }
            switch (vectorRecord.RecordId.RecordName)
            {
                case RecordName.VI:
                    feature = CreateIsolatedNode(vectorRecord);
                    foreach (var vectorPointer in vectorRecord.VectorPointers)
                    {
                        var id = vectorPointer.Name;
                        var result = vectorRecords[id];
                    }
                    break;
                case RecordName.VC:
                    feature = CreateConnectedNode(vectorRecord);
                    foreach (var vectorPointer in vectorRecord.VectorPointers)
                    {
                        var id = vectorPointer.Name;
                        var result = vectorRecords[id];
                    }
                    break;
                // An edge can only be linked once its nodes exist, so each record it points to is
                // built first.
                case RecordName.VE:
                    var edge = CreateEdge(vectorRecord);
                    feature = edge;
                    foreach (var vectorPointer in vectorRecord.VectorPointers)
                    {
                        var id = vectorPointer.Name;
                        var vr = vectorRecords[id];                        
                        // The recursive call returns at once when the node already exists.
                        CreateSpatialObject(vr, vectorRecords);
                        // The pointer must name a connected node record: any other spatial kind
                        // makes this cast fail, and a record that produced no spatial makes the
                        // lookup throw.
                        ConnectedNode node = (ConnectedNode)Spatials[id];
                        // Any pointer not marked as the beginning node is taken as the end node.
                        if (vectorPointer.TopologyIndicator == TopologyIndicator.BeginningNode)
                        {
                            edge.StartNode = node;
                        }
                        else
                        {
                            edge.EndNode = node;
                        }
                    }

                    break;
                // Face records produce no spatial, so nothing below runs for them and they are not
                // registered.
                case RecordName.VF:
                    break;
                default:
                    // Any other record name gets a plain Spatial carrying only its identifier.
                    feature = new Spatial(recordIdentifier);
                    break;
            }

            if (feature != null)
            {
                foreach (var attr in vectorRecord.Attributes)
                {
                    feature.SetAttribute(attr.Label, attr.Value);
                }

                // Raw x and y are multiplied by the reciprocal, which divides them by the data
                // set's coordinate factor.
                foreach (var coord in vectorRecord.Coordinates2D)
                {
                    var gPoint = new GPoint(coord.x * this.coordinateMultiplicationFactor, coord.y * this.coordinateMultiplicationFactor);
                    feature.CoordinateList2D.Add(gPoint);
                }

                foreach (var coord in vectorRecord.Coordinates3D)
                {
                    // z uses the sounding factor, not the coordinate factor.
                    var gPoint = new GPoint3(coord.x * this.coordinateMultiplicationFactor, coord.y * this.coordinateMultiplicationFactor, coord.z * this.soundingMultiplicationFactor);
                    feature.CoordinateList3D.Add(gPoint);
                }

                // Added to both this factory's map and the data model; Add throws if the
                // identifier is already present.
                this.Spatials.Add(feature.Identifier, feature);
                this.ihoDataModel.AddSpatial(feature);
            }
        }

        private IsolatedNode CreateIsolatedNode(IVectorRecord vectorRecord)
        {
            return new IsolatedNode(vectorRecord.RecordId.RecordIdentifier);
        }

        private ConnectedNode CreateConnectedNode(IVectorRecord vectorRecord)
        {
            return new ConnectedNode(vectorRecord.RecordId.RecordIdentifier);
        }

        private Edge CreateEdge(IVectorRecord vectorRecord)
        {
            return new Edge(vectorRecord.RecordId.RecordIdentifier);
        }

        public static Predicate<IVectorRecord> ALL = f => true;

        private Predicate<IVectorRecord> acceptor = ALL;
        public Predicate<IVectorRecord> Acceptor
        {
            get { return acceptor; }
            set { acceptor = value; }
        }
    }

    /// <summary>
    /// Byte-packed so that Load can read an array of entries straight from the index file; each
    /// entry is the 8-byte id followed directly by its GBounds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SummaryEntry
    {
        public ulong id;
        public GBounds bounds;

        public SummaryEntry(ulong id = 0, GBounds? bounds = null)
        {
            this.id = id;
            // A missing bounds value becomes GBounds.Empty, which FromID relies on for unknown
            // ids.
            this.bounds = bounds ?? GBounds.Empty;
        }
    }

    public class StaticData : ICellStaticData
    {
        private Dictionary<ulong, ulong[]> underliers = new Dictionary<ulong, ulong[]>();

        public StaticData()
        {
        }

        /// <summary>
        /// Parses the flat layout that SaveToStream writes: parent id, child count, then that many
        /// child ids, repeated. For [7, 2, 11, 12, 9, 0] the first pass reads parent 7 with
        /// children 11 and 12 and moves idx from 0 to 4. The second pass reads parent 9 with no
        /// children and moves idx to 6, which ends the loop. A truncated array makes the reads go
        /// out of range and throw.
        /// </summary>
        public StaticData(ulong[] underlyingData)
        {
            underliers = new Dictionary<ulong, ulong[]>();
            var idx = 0;

            while (idx < underlyingData.Length)
            {
                var parentID = underlyingData[idx];
                var count = underlyingData[idx + 1];

                var children = new ulong[count];
                Array.Copy(underlyingData, idx + 2, children, 0, (int)count);

                underliers[parentID] = children;

                idx += 2 + (int)count;
            }
        }

        /// <summary>
        /// Set by AddUnderlyingFeatures and reset by Summary.Save; Clear leaves it as it is.
        /// </summary>
        public bool IsChanged { get; set; }

        public bool UnderlyingFeatures(ulong featureID, out ulong[] output)
        {
            return underliers.TryGetValue(featureID, out output);
        }

        public void AddUnderlyingFeatures(ulong featureID, IEnumerable<ulong> underlying)
        {
            // Replaces any earlier list for the same feature with a new array built from the
            // sequence.
            underliers[featureID] = underlying.ToArray();
            IsChanged = true;
        }

        public void Clear()
        {
            underliers.Clear();
        }

        /// <summary>
        /// Writes each entry as key, count and children, all as 8-byte values, which is the layout
        /// the array constructor reads back.
        /// </summary>
        public void SaveToStream(BinaryWriter writer)
        {
            foreach (var keyVal in underliers)
            {
                writer.Write(keyVal.Key);
                writer.Write((ulong)keyVal.Value.Length);

                foreach (var value in keyVal.Value)
                {
                    writer.Write(value);
                }
            }
        }
    }

    public class Summary
    {
        /// <summary>
        /// Shared sentinel; IsValid compares by reference, so only this one instance counts as
        /// empty.
        /// </summary>
        public static readonly Summary Empty = new Summary();
        public static bool IsValid(Summary summary)
        {
            return summary != null && summary != Empty;
        }

        /// <summary>
        /// Packed with no padding so that Load can read it in one piece from the start of the file;
        /// Save writes the same fields one by one in this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct Header
        {
            // "JEIX" little endian
            public byte header1, header2, header3, header4;
            public Int32 version;
            public Int32 targetEdition;
            public Int32 validUpdate;
            public Int32 indexEntryCount;
            public Int32 coverageRegionCount;
            public Int32 scaledRegionCount;
            public Int32 staticDataSize;
            public Drasavo.IO.Spatial.GBounds contentBounds;
        }


        /// <summary>
        /// Four magic bytes and seven 4-byte integers take 32 bytes, plus the size of GBounds; Load
        /// uses this to skip to the region scales.
        /// </summary>
        private static readonly int cHeaderSize = Marshal.SizeOf(typeof(Header));
        private static readonly int cEntrySize = Marshal.SizeOf(typeof(SummaryEntry));
        /// <summary>
        /// With Pack = 1 this is 4 magic bytes plus six Int32 fields, which gives 28; Save seeks
        /// here to patch the static data size after writing.
        /// </summary>
        private static readonly int cStaticDataOffset = Marshal.OffsetOf(typeof(Header), "staticDataSize").ToInt32();

        private const byte cHeader1 = 0x4a; // 'J'
        private const byte cHeader2 = 0x45; // 'E'
        private const byte cHeader3 = 0x49; // 'I'
        private const byte cHeader4 = 0x58; // 'X'

        /// <summary>
        /// Load refuses files with any other version, and IsCurrent reports them as not current.
        /// </summary>
        private const int cCurrentVersion = 8;

        private Header header;
        internal Dictionary<ulong, GBounds> featureBounds = new Dictionary<ulong, GBounds>();
        private int[] regionScales;
        private Shape[] scaleRegionShapes;
        private StaticData staticData;

        private bool isChanged;

        public Summary()
        {
            header.header1 = cHeader1;
            header.header2 = cHeader2;
            header.header3 = cHeader3;
            header.header4 = cHeader4;
            header.version = cCurrentVersion;
            header.targetEdition = 0;
            header.validUpdate = 0;

            featureBounds = new Dictionary<ulong, GBounds>();
            regionScales = new int[0];
            scaleRegionShapes = new Shape[0];
            staticData = new StaticData();
        }

        public bool IsCurrent(int targetEdition, int targetUpdate)
        {
            // The format version, edition and update must all match the requested ones.
            return header.version == cCurrentVersion &&
                header.targetEdition == targetEdition &&
                header.validUpdate == targetUpdate;
        }

        public int TargetEdition
        {
            get { return header.targetEdition; }
            set { header.targetEdition = value; }
        }

        public int LastUpdate
        {
            get { return header.validUpdate; }
            set { header.validUpdate = value; }
        }

        public GBounds ContentBounds
        {
            get { return header.contentBounds; }
            set { header.contentBounds = value; }
        }

        public int CoverageCount
        {
            get { return header.coverageRegionCount; }
            set { header.coverageRegionCount = value; }
        }

        public int[] RegionScales
        {
            get { return regionScales; }
            set { regionScales = value; }
        }

        public Shape[] ScaleRegionShapes
        {
            get { return scaleRegionShapes; }
            set { scaleRegionShapes = value; }
        }

        public StaticData StaticData
        {
            get { return staticData; }
        }

        /// <summary>
        /// Reports changes in either the summary or its static data; the setter only touches the
        /// summary's own flag.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged || staticData.IsChanged; }
            set { isChanged = value; }
        }

        public void AddBounds(ulong id, GBounds bounds)
        {
            featureBounds[id] = bounds;
            isChanged = true;
        }

        /// <summary>
        /// An unknown id gives an entry with GBounds.Empty rather than failing.
        /// </summary>
        public SummaryEntry FromID(ulong id)
        {
            return new SummaryEntry(id, featureBounds.TryGetValue(id, out var result) ? (GBounds?)result : null);
        }

        /// <summary>
        /// Replaces the whole bounds map; duplicate ids make ToDictionary throw, and the changed
        /// flag is left as it is.
        /// </summary>
        public void SetBoundsMap(IEnumerable<SummaryEntry> index)
        {
            featureBounds = index.ToDictionary(i => i.id, i => i.bounds);
        }

        /// <summary>
        /// Writes the file in the order Load reads it. The static data size is not known until that
        /// block is written, so a zero goes out first and is patched at the end.
        /// </summary>
        public void Save(string indexPath)
        {
            if (scaleRegionShapes.Length != regionScales.Length)
            {
                throw new System.IO.InvalidDataException("Scaled region shapes and scales not same length");
            }

            header.indexEntryCount = featureBounds.Count;
            header.scaledRegionCount = regionScales.Length;

            using (Stream fileStream = File.OpenWrite(indexPath))
            using (BinaryWriter writer = new BinaryWriter(fileStream))
            {
                writer.Write(header.header1);
                writer.Write(header.header2);
                writer.Write(header.header3);
                writer.Write(header.header4);

                // Always the current format version, whatever header.version holds.
                writer.Write(cCurrentVersion);
                writer.Write(header.targetEdition);
                writer.Write(header.validUpdate);
                writer.Write(header.indexEntryCount);
                writer.Write(header.coverageRegionCount);
                writer.Write(header.scaledRegionCount);
                writer.Write(0); // staticDataSize set below

                // Load reads these four values back as part of the packed header, so GBounds must
                // lay out left, bottom, right and top in this order.
                writer.Write(header.contentBounds.left);
                writer.Write(header.contentBounds.bottom);
                writer.Write(header.contentBounds.right);
                writer.Write(header.contentBounds.top);

                for (int i = 0; i < regionScales.Length; ++i)
                {
                    writer.Write(regionScales[i]);
                }

                foreach (var keyVal in featureBounds)
                {
                    writer.Write(keyVal.Key);
                    writer.Write(keyVal.Value.left);
                    writer.Write(keyVal.Value.bottom);
                    writer.Write(keyVal.Value.right);
                    writer.Write(keyVal.Value.top);
                }
                var staticDataOffset = fileStream.Position;
                staticData.SaveToStream(writer);
                // Size in bytes; six ulong values give 48.
                header.staticDataSize = (int)(fileStream.Position - staticDataOffset);

                // Region shapes follow directly after the static data, where Load looks for them;
                // because the lengths were checked to match, this test agrees with Load's test on
                // scaledRegionCount.
                if (scaleRegionShapes.Length > 0)
                {
                    new ShapeFileWriter(fileStream, scaleRegionShapes, ShapeType.Polygon);
                }

                // Goes back to byte 28 and overwrites the placeholder with the real size.
                fileStream.Seek(cStaticDataOffset, SeekOrigin.Begin);
                writer.Write(header.staticDataSize);
            }

            // Both flags are cleared only after the file has been written; an exception above
            // leaves them set.
            isChanged = false;
            staticData.IsChanged = false;
        }

        /// <summary>
        /// Returns false when the magic bytes match but the version differs, by which point the
        /// header has already been replaced with the file's; wrong magic bytes throw instead.
        /// </summary>
        public bool Load(string indexPath)
        {
            using var indexMap = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateFromFile(indexPath, System.IO.FileMode.Open);
            using var headerAccessor = indexMap.CreateViewAccessor();
            using var headerStream = indexMap.CreateViewStream();
            var curOffset = 0;

            // Reads the packed header in one piece, so the struct layout has to match the order in
            // which Save writes the fields.
            headerAccessor.Read(curOffset, out header);
            curOffset += cHeaderSize;

            if (header.header1 != cHeader1 ||
                header.header2 != cHeader2 ||
                header.header3 != cHeader3 ||
                header.header4 != cHeader4)
            {
                throw new System.IO.InvalidDataException("Not an ENC index file");
            }

            if (header.version != cCurrentVersion)
            {
                return false;
            }

            regionScales = new int[header.scaledRegionCount];
            headerAccessor.ReadArray(curOffset, regionScales, 0, header.scaledRegionCount);
            curOffset += header.scaledRegionCount * sizeof(int);

            // Entries are read as packed SummaryEntry structs, each one an id followed by its
            // bounds.
            var entries = new SummaryEntry[header.indexEntryCount];
            headerAccessor.ReadArray(curOffset, entries, 0, header.indexEntryCount);
            curOffset += header.indexEntryCount * cEntrySize;

            // Merges into the existing map, keeping bounds already held for other ids and
            // overwriting ids that appear in the file.
            foreach (var entry in entries)
            {
                featureBounds[entry.id] = entry.bounds;
            }

            // Converts the byte size to a ulong count; 48 bytes give 6 values.
            var staticDataEntryCount = header.staticDataSize / sizeof(ulong);
            var staticDataArray = new ulong[staticDataEntryCount];
            // The view may end where the file ends, so an empty block is not read.
            if (staticDataEntryCount > 0)
            {
                headerAccessor.ReadArray(curOffset, staticDataArray, 0, staticDataEntryCount);
            }
            staticData = new StaticData(staticDataArray);

            if (header.scaledRegionCount > 0)
            {
                // Shapes start after the static data block, which is why its size is stored in the
                // header.
                headerStream.Position = curOffset + header.staticDataSize;
                var reader = new ShpReader(headerStream);
                scaleRegionShapes = reader.Shapes.ToArray();
            }
            else
            {
                scaleRegionShapes = new Shape[0];
            }

            return true;
        }
    }
}
