/*
 * Reads a CM93 binary chart cell from a stream into a BaseDataSet, taking the file's sections
 * strictly in order: a general information header, a geographic reference header, an optional
 * object/attribute code table, then node, edge, arc, 3D, base feature and feature records, and
 * finally optional name records. The first header fixes the byte width of every record count and
 * pointer through the VariDecoder fields. The second header supplies the UnitConverter that turns
 * compact DSCU coordinates into ACU, so both headers must be decoded before any record. Records
 * sit in per-kind lists whose positions are the pointer targets, which is why each kind is decoded
 * before the records that point at it. At the end PopulateDataSetRecords builds pointers and moves
 * every record into DataSet; structural problems either throw InvalidDataException or are added to
 * DecodeErrors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoding;
using Quamero.Data.CM93.Dictionary;
using Quamero.Data.CM93.Fields;
using Quamero.Data.CM93.Records;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Tools;

using static Quamero.Data.CM93.Decoding.Control;

namespace Quamero.Data.CM93.Decoders
{
    /// <summary>
    /// Decode a S-57 binary dataset
    /// </summary>
    public class DataSetDecoder
    {
        /// <summary>
        /// Used only to build the AttributeReader in Decode; IsDataSet passes null because its
        /// probe stops after the general information header.
        /// </summary>
        private readonly AttributeInfo? attributeInfo;

        /// <summary>
        /// Aliases of the two header records owned by DataSet, so every field written while
        /// decoding the headers lands directly in the returned dataset.
        /// </summary>
        private readonly DataSetGeneralInformationRecord dsgi;
        private readonly DataSetGeographicReferenceRecord dsgr;

        /// <summary>
        /// Records are appended in file order, so a record's position in its list is the zero-based
        /// pointer value later records use, and RecordAt resolves pointers against these lists.
        /// PopulateDataSetRecords empties them after moving their contents into DataSet.
        /// </summary>
        private readonly List<NodeRecord> nodes = new();
        private readonly List<EdgeRecord> edges = new();
        private readonly List<ArcRecord> arcs = new();
        private readonly List<ThreeDRecord> threeDs = new();
        private readonly List<FeatureRecord> features = new();

        /// <summary>
        /// Lookup table for compact codes: index 0 holds ObjectAttributeCode.Null and the file's
        /// n-th pair sits at index n, which is why a lookup value of 0 is rejected by the readers.
        /// </summary>
        private readonly List<ObjectAttributeCode> objectAttributes = new();
        /// <summary>
        /// Templates shared by features: each feature record names one of these by base pointer and
        /// takes its data through UpdateFromBase.
        /// </summary>
        private readonly List<BaseFeatureRecord> baseFeatures = new();

        /// <summary>
        /// Set when the first header length word is zero; ReadFeaturePointers then reads its count
        /// with the IP_Type width instead of a single byte.
        /// </summary>
        private bool isCmrExtended = false;

        /// <summary>
        /// Selects bits 1 and 2 of a 3D record control byte; ZTypeIndicator shifts them down into a
        /// size indicator for the z values.
        /// </summary>
        private const uint arcZTypeMask = 6u;

        #region File-specific field decoders - S-57 standard defaults

        /// <summary>
        /// Width decoders built from the header's size indicator bytes, one per record kind in
        /// header order; each fixes how many bytes a record count and a pointer of that kind
        /// occupy. They stay null until DecodeGeneralInformation runs, and every later step
        /// dereferences them with !.
        /// </summary>
        private VariDecoder? DP_Type;
        private VariDecoder? NP_Type;
        private VariDecoder? EP_Type;
        private VariDecoder? AP_Type;
        private VariDecoder? TP_Type;
        private VariDecoder? BP_Type;
        private VariDecoder? IP_Type;
        /// <summary>
        /// Either a one-byte index into objectAttributes or a two-byte raw code, chosen by the OAC
        /// control byte in the header.
        /// </summary>
        private VariDecoder? OAC_Type;
        /// <summary>
        /// Created in Decode after the geographic reference is read, because it is built from the
        /// DSPM and DSCU values found there.
        /// </summary>
        private UnitConverter? converter;
        /// <summary>
        /// Created in Decode with the lexical levels from the header; ReadAttribute hands it the
        /// stream to read each attribute value.
        /// </summary>
        private AttributeReader? attributeReader;

        #endregion

        #region Encoding details - pointer sizes, etc
        /// <summary>
        /// Per-section byte count, name byte count and record count, filled in
        /// DecodeGeneralInformation; the record counts bound every decoding loop.
        /// </summary>
        private EncodingDetail? DataSetDescriptiveDetail { get; set; }
        internal EncodingDetail? NodesDetail { get; set; }
        internal EncodingDetail? EdgesDetail { get; set; }
        internal EncodingDetail? ArcsDetail { get; set; }
        internal EncodingDetail? ThreeDsDetail { get; set; }
        internal EncodingDetail? BaseFeaturesDetail { get; set; }
        internal EncodingDetail? IndividualFeaturesDetail { get; set; }
        #endregion

        /// <summary>
        /// True when any listed section declares name bytes. It dereferences the details with !, so
        /// it is only valid after DecodeGeneralInformation. Base features are not checked because
        /// no name byte count is read for them.
        /// </summary>
        private bool NameRecordsDefined =>
            NodesDetail!.NameBytes > 0 || EdgesDetail!.NameBytes > 0 ||
            ArcsDetail!.NameBytes > 0 || ThreeDsDetail!.NameBytes > 0 ||
            IndividualFeaturesDetail!.NameBytes > 0;

        /// <summary>
        /// A one-byte code width means codes are indexes into the code table rather than direct
        /// object or attribute values.
        /// </summary>
        private bool CodesLookupDefined => OAC_Type == VariDecoder.U8;

        /// <summary>
        /// Receives the decoded output: the header records are filled in place, and vector and
        /// feature records are added at the end of Decode.
        /// </summary>
        public BaseDataSet DataSet { get; } = new BaseDataSet();
        /// <summary>
        /// Errors recorded by feature decoding; each one stops that stage and makes Decode return
        /// false, whereas bad pointers and a missing update date throw instead.
        /// </summary>
        public List<string> DecodeErrors { get; private set; } = new();

        /// <summary>
        /// Only stores the attribute info and aliases the header records; nothing is read until
        /// Decode or DecodeGeneralInformation is called.
        /// </summary>
        public DataSetDecoder(AttributeInfo? attributeInfo)
        {
            this.attributeInfo = attributeInfo;
            this.dsgi = this.DataSet.DataSetGeneralInformationRecord;
            this.dsgr = this.DataSet.DataSetGeographicReferenceRecord;
        }

        /// <summary>
        /// Verify this is a CM93/3 file we can read without needing to seek.
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public static bool IsDataSet(Stream? test)
        {
            if (test == null)
            {
                return false;
            }

            // Saved so the finally block can rewind the stream, leaving the caller free to decode
            // from the same start after the probe, whatever its outcome.
            var startingPosition = test.Position;

            try
            {
                // leaveOpen is true, so disposing the reader does not close the caller's stream.
                using (var reader = new BinaryReader(test, Encoding.UTF8, true))
                {
                    // A throwaway decoder without attribute info is enough because only the header
                    // is read, and header decoding never uses attributeReader.
                    var decoder = new DataSetDecoder(null);
                    decoder.DecodeGeneralInformation(reader);

                    // Accepted only when the header parsed with no recorded errors and its S-57
                    // edition string is exactly "03.1" or "03.0".
                    var isValid = decoder.DecodeErrors.Count == 0 &&
                        (decoder.dsgi.DataSetIdentification.S57EditionNo == "03.1" ||
                        decoder.dsgi.DataSetIdentification.S57EditionNo == "03.0");

                    return isValid;
                }
            }
            catch
            {
                // Any exception while reading, such as running past the end of the stream or an
                // undefined update date, is treated as "not a dataset".
                return false;
            }
            finally
            {
                test.Position = startingPosition;
            }
        }

        /// <summary>
        /// Reads a dataset structure and returns true if no errors occured
        /// </summary>
        /// <param name="input">Input stream</param>
        /// <returns>True if decoding was a success</returns>
        public bool Decode(Stream input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            // leaveOpen is true here as well, so the input stream stays usable after decoding.
            using (var reader = new BinaryReader(input, Encoding.UTF8, true))
            {
                // Read dataset general information record
                DecodeGeneralInformation(reader); // read field identification & controls
                // Must run before the converter is created, since the converter is built from the
                // DSPM and DSCU values read here.
                DecodeGeographicReference(reader);

                // Both helpers must exist before node, 3D, edge vertex and attribute decoding,
                // which call them through ! without further checks.
                converter = new UnitConverter(dsgr.DataSetParameterField!, dsgr.DSCU!);
                attributeReader = new AttributeReader(attributeInfo!, dsgi.DataSetStructureInformation.LexicalLevelATTF, dsgi.DataSetStructureInformation.LexicalLevelNATF);

                // If compact descriptors for objects or attributes exist, we need
                // to decode those first.
                if (this.CodesLookupDefined)
                {
                    DecodeObjectClassAndAttributeCodes(reader); // read object unless compact descriptors are defined
                }
                // The order matters: edges resolve node pointers, and features resolve node, edge,
                // arc, 3D and base feature pointers, all by index into lists filled by earlier
                // steps.
                DecodeNodeRecords(reader);
                DecodeEdgeRecords(reader);
                DecodeArcRecords(reader);
                DecodeThreeDRecords(reader);
                DecodeBaseFeatureRecords(reader);
                DecodeFeatureRecords(reader);
                // undefined name lengths are fatal otherwise we'll start reading junk data
                if (this.NameRecordsDefined && this.DecodeErrors.Count == 0)
                {
                    DecodeNameRecords(reader);
                }

                // repopulate pointers to allow traversal
                PopulateDataSetRecords();
            }

            // Records are moved into DataSet even when errors were recorded, so DataSet may hold a
            // partial result when this returns false.
            return this.DecodeErrors.Count == 0;
        }

        /// <summary>
        /// Read dataset general information & identification fields
        /// </summary>
        /// <param name="reader">The reader of the file</param>
        internal void DecodeGeneralInformation(BinaryReader reader)
        {
            // Field 001 - DSID - Data set general information
            var fieldLength = reader.ReadUInt16();

            // Test field length - this is the DSSI field, is it is 10 bytes always if found
            if (fieldLength == 0)
            {
                // A zero length word marks the extended layout; the real field length follows in
                // the next two bytes, and the flag later changes how feature pointer counts are
                // read.
                isCmrExtended = true;
                fieldLength = reader.ReadUInt16(); // Read actual length
            }

            dsgi.Version = reader.ReadByte();
            dsgi.SubVersion = reader.ReadByte();
            dsgi.FileStamp = reader.ReadUInt32();

            // Field controls
            // Data Size Indicators
            DP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            // These seven indicator bytes, starting with DP_Type's, come in a fixed kind order and
            // must be read before the record counts below, which are read at the widths they
            // select.
            NP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            EP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            AP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            TP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            BP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            IP_Type = VariDecoder.FromIndicator(reader.ReadByte());
            // Object Attribute Code Control (OAC)
            OAC_Type = reader.ReadByte() == 0 ? VariDecoder.U16 : VariDecoder.U8;

            // The OAC byte just read is tested against zero only: zero selects two-byte raw codes,
            // any other value selects one-byte lookups. Then come three groups of per-section
            // values, byte counts, name byte counts and record counts, each in the same kind
            // order.
            DataSetDescriptiveDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };
            NodesDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };
            EdgesDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };
            ArcsDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };
            ThreeDsDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };
            BaseFeaturesDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };
            IndividualFeaturesDetail = new EncodingDetail() { ByteCount = reader.ReadUInt32() };

            // Only six name byte counts follow; base features have none in this layout.
            DataSetDescriptiveDetail.NameBytes = reader.ReadUInt32();
            NodesDetail.NameBytes = reader.ReadUInt32();
            EdgesDetail.NameBytes = reader.ReadUInt32();
            ArcsDetail.NameBytes = reader.ReadUInt32();
            ThreeDsDetail.NameBytes = reader.ReadUInt32();
            IndividualFeaturesDetail.NameBytes = reader.ReadUInt32();

            // Each count is read at its own kind's width, so the stream position after this block
            // depends on the indicators read above.
            DataSetDescriptiveDetail.RecordCount = DP_Type!.UnsignedRead(reader);
            NodesDetail.RecordCount = NP_Type!.UnsignedRead(reader);
            EdgesDetail.RecordCount = EP_Type!.UnsignedRead(reader);
            ArcsDetail.RecordCount = AP_Type!.UnsignedRead(reader);
            ThreeDsDetail.RecordCount = TP_Type!.UnsignedRead(reader);
            BaseFeaturesDetail.RecordCount = BP_Type!.UnsignedRead(reader);
            IndividualFeaturesDetail.RecordCount = IP_Type!.UnsignedRead(reader);

            // Pointer counts
            dsgi.EdgeVertexCount = reader.ReadUInt32();
            dsgi.ThreeDVertexCount = reader.ReadUInt32();
            // The per-primitive feature counts use the individual feature width; the pointer
            // totals around them are fixed four-byte values.
            dsgi.PointFeatureCount = IP_Type.UnsignedRead(reader);
            dsgi.LineFeatureCount = IP_Type.UnsignedRead(reader);
            dsgi.AreaFeatureCount = IP_Type.UnsignedRead(reader);
            dsgi.ThreeDFeatureCount = IP_Type.UnsignedRead(reader);
            dsgi.CollectionFeatureCount = IP_Type.UnsignedRead(reader);
            dsgi.MasterFeatureCount = IP_Type.UnsignedRead(reader);
            dsgi.EdgeToNodePointerCount = reader.ReadUInt32();
            dsgi.ArcToNodePointerCount = reader.ReadUInt32();
            dsgi.PtToNodePointerCount = reader.ReadUInt32();
            dsgi.LineToEdgePointerCount = reader.ReadUInt32();
            dsgi.AreaToEdgePointerCount = reader.ReadUInt32();
            dsgi.LineToArcPointerCount = reader.ReadUInt32();
            dsgi.AreaToArcPointerCount = reader.ReadUInt32();
            dsgi.ThreeDTothreeDPointerCount = reader.ReadUInt32();
            dsgi.CollectionToIndividualPointerCount = reader.ReadUInt32();
            dsgi.MasterToIndividualPointerCount = reader.ReadUInt32();
            dsgi.FeatureObjectAttrSize = reader.ReadUInt32();

            // Field 101 - DSID - Data set identification (Table A.3)
            dsgi.DataSetIdentification.ExchangePurpose = (ExchangePurpose)reader.ReadByte();
            dsgi.DataSetIdentification.IntendedUsage = reader.ReadByte();
            // A fixed twelve-byte field; ReadNullPaddedString drops its padding.
            dsgi.DataSetIdentification.DataSetName = DecodingHelper.ReadNullPaddedString(reader, 12);
            dsgi.DataSetIdentification.EditionNumber = reader.ReadUInt16().ToString();
            dsgi.DataSetIdentification.UpdateNumber = reader.ReadUInt16().ToString();

            // An undefined application date throws, which aborts Decode and makes IsDataSet return
            // false.
            var applicationDate = DecodingHelper.ReadCM93Date(reader);
            if (!applicationDate.IsDefined)
            {
                throw new InvalidDataException("No date defined for update application date");
            }
            dsgi.DataSetIdentification.UpdateApplicationDate = applicationDate.ToDateTime();

            // An undefined issue date is not fatal; the application date is copied in its place.
            var issueDate = DecodingHelper.ReadCM93Date(reader);
            if (issueDate.IsDefined)
            {
                dsgi.DataSetIdentification.IssueDate = issueDate.ToDateTime();
            }
            else
            {
                dsgi.DataSetIdentification.IssueDate = dsgi.DataSetIdentification.UpdateApplicationDate;
            }

            // This four-character string is the value IsDataSet compares against.
            dsgi.DataSetIdentification.S57EditionNo = DecodingHelper.ReadNullPaddedString(reader, 4);
            dsgi.DataSetIdentification.ProductSpecification = reader.ReadByte();
            dsgi.DataSetIdentification.ProductSpecificationEditionNo = DecodingHelper.ReadNullPaddedString(reader, 4);
            dsgi.DataSetIdentification.ApplicationProfileEdition = reader.ReadByte();
            dsgi.SourceType = (SourceType)reader.ReadByte();
            dsgi.DataSetIdentification.ProducingAgency = reader.ReadUInt16();
            dsgi.SourceProducingAgency = reader.ReadUInt16();
            dsgi.SourceId = DecodingHelper.ReadNullPaddedString(reader, 20);

            dsgi.DataSetStructureInformation.DataStructure = (DataStructureTopology)reader.ReadByte();
            // These lexical levels are passed to AttributeReader in Decode and govern how
            // attribute text is read later.
            var lexAttf = (LexicalLevel)reader.ReadByte();
            dsgi.DataSetStructureInformation.LexicalLevelATTF = lexAttf;
            var lexNatf = (LexicalLevel)reader.ReadByte();
            dsgi.DataSetStructureInformation.LexicalLevelNATF = lexNatf;
            // Variable length, so the position of every field after it depends on where its
            // terminator falls.
            dsgi.DataSetIdentification.Comment = DecodingHelper.ReadNullTerminatedString(reader);

            // Field 531 - CPAL
            dsgi.ProductionTechnique = (ProductionTechnique)reader.ReadByte();
            dsgi.CmapDigitizingMode = (DigitizingMode)reader.ReadSByte();
            // Only the exact value 1 counts as compliant; any other byte value is stored as false.
            var isS57v3 = reader.ReadByte();
            dsgi.S573Compliant = isS57v3 == 1;
            dsgi.ArchiveCode = DecodingHelper.ReadNullPaddedString(reader, 8);
            dsgi.StatusCreationDate = DecodingHelper.ReadCM93Date(reader).ToOptionalDateTime();
            dsgi.ReleaseNumber = reader.ReadUInt16();
            dsgi.SourceChartProjection = reader.ReadByte();
            dsgi.DepthAreasInformationQuality = reader.ReadByte();
            dsgi.SoundingsInformationQuality = reader.ReadByte();
            dsgi.SourceChartDepthUnits = reader.ReadUInt16();
            dsgi.SourceChartHeightUnits = reader.ReadUInt16();
            dsgi.SourceChartForcehUnits = reader.ReadUInt16();
            dsgi.FinalApprovalDate = DecodingHelper.ReadCM93Date(reader).ToOptionalDateTime();
            dsgi.SourceChartFirstEditionDate = DecodingHelper.ReadCM93Date(reader).ToOptionalDateTime();
            dsgi.SourceChartCurrentEditionDate = DecodingHelper.ReadCM93Date(reader).ToOptionalDateTime();
            dsgi.SourceChartCurrentEditionNo = reader.ReadUInt16();
            dsgi.InternationalCatalogueNo = DecodingHelper.ReadNullPaddedString(reader, 8);
            dsgi.SourceMainChartNo = DecodingHelper.ReadNullPaddedString(reader, 8);

            dsgi.ChartTitle = DecodingHelper.ReadNullTerminatedString(reader);

            // Discards the rest of the field by comparing fieldLength with the absolute stream
            // position: fieldLength 300 at position 280 skips 20 bytes. If the position is already
            // past fieldLength the count is negative and ReadBytes throws
            // ArgumentOutOfRangeException.
            reader.ReadBytes(fieldLength - (int)reader.BaseStream.Position);
        }

        /// <summary>
        /// The DSPM values, DSCU values, bounding coordinates and navigation mark system carry no
        /// tags, so they must be read in exactly this order.
        /// </summary>
        internal void DecodeGeographicReference(BinaryReader reader)
        {
            var startLength = reader.BaseStream.Position;

            // Field 131 - DSPM - Data set parameter field
            var fieldLength = reader.ReadUInt16();

            // Each datum is read as two bytes and cast to byte, so only the low byte is kept:
            // 0x0102 becomes 0x02.
            var dsparm = new DataSetParameterField()
            {
                HorizontalDatum = (HORDAT)(byte)reader.ReadUInt16(),
                SourceHorizontalDatum = (HORDAT)(byte)reader.ReadUInt16(),
                SourceHorizontalDatumShiftLongitude = reader.ReadInt32(),
                SourceHorizontalDatumShiftLatitude = reader.ReadInt32(),
                VerticalDatum = (VERDAT)reader.ReadByte(),
                SoundingDatum = (VERDAT)reader.ReadByte(),
                CompilationScale = reader.ReadUInt32(),
                UnitsOfDepthMeasurement = reader.ReadByte(),
                UnitsOfHeightMeasurement = reader.ReadByte(),
                UnitsOfPositionalAccuracy = reader.ReadByte(),
                CoordinateMultiplicationFactor = reader.ReadUInt32(),
                MultiplicationFactor3D = reader.ReadUInt16()
            };
            dsgr.DataSetParameterField = dsparm;

            // These origin, width and multiplication values go to the UnitConverter created in
            // Decode, which converts every DSCU coordinate and vector in the record sections.
            dsgr.DSCU = new DataSetCoordinateUnits()
            {
                XOrigin = reader.ReadInt32(),
                YOrigin = reader.ReadInt32(),
                XWidth = reader.ReadUInt32(),
                YWidth = reader.ReadUInt32(),
                XMultiplicationFactor = reader.ReadUInt32(),
                YMultiplicationFactor = reader.ReadUInt32()
            };

            // Bounding coordinates are stored as raw signed integers with no conversion.
            dsgr.SouthernmostLatitude = reader.ReadInt32();
            dsgr.WesternmostLongitude = reader.ReadInt32();
            dsgr.NorthernmostLatitude = reader.ReadInt32();
            dsgr.EasternmostLongitude = reader.ReadInt32();
            dsgr.SystemOfNavigationMarks = (MARSYS)reader.ReadByte();
            // The free-text comment is null-terminated and closes this header.
            dsparm.Comment = DecodingHelper.ReadNullTerminatedString(reader);
        }

        /// <summary>
        /// Decode the object and attribute codes
        /// </summary>
        /// <param name="reader"></param>
        internal void DecodeObjectClassAndAttributeCodes(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;

            // 5.55 Object class and attribute code records
            // Field 550 - CODT
            var fieldLength = reader.ReadUInt16();

            // The pair count is a single byte, so the table holds at most 255 pairs plus the
            // placeholder.
            var nPairs = reader.ReadByte();
            if (nPairs > 0) // pair 0x0000 will be the first entry - add a null entry
            {
                // The placeholder shifts every pair up by one, so file pair 0 is looked up with
                // value 1.
                objectAttributes.Add(ObjectAttributeCode.Null);
            }

            for (var i = 0; i < nPairs; i++)
            {
                // Each pair is two 16-bit values, object then attribute; base features use the
                // Object half and attributes use the Attribute half of the entry they look up.
                var oac = new ObjectAttributeCode()
                {
                    Object = reader.ReadUInt16(),
                    Attribute = reader.ReadUInt16(),
                };
                objectAttributes.Add(oac);
            }
        }

        /// <summary>
        /// Node records come first among the records because edges and point features resolve node
        /// pointers against this list.
        /// </summary>
        internal void DecodeNodeRecords(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;

            // A NodeRecord is added for every counted node, including empty ones, so list
            // positions stay aligned with pointer values.
            for (uint i = 0; i < NodesDetail!.RecordCount; i++)
            {
                var node = new NodeRecord(i);
                nodes.Add(node);

                // 5.67 Spatial record template
                (bool emptyRecord, byte controls) = this.ReadSpatialAttributes(reader, node);

                // An empty record carries only its control byte; no name or point is set and
                // nothing else is read.
                if (!emptyRecord)
                {
                    Control.Node nodeControl = (Control.Node)controls;

                    // Later name records replace this connected or isolated name when
                    // DecodeNameRecords runs.
                    node.RecordDetails.RecordName = nodeControl.HasFlag(Control.Node.IsConnected) ? RecordName.ConnectedNode : RecordName.IsolatedNode;

                    // The DSCU form takes four bytes and is converted to ACU; the other branch
                    // reads eight bytes already in ACU.
                    if (nodeControl.HasFlag(Control.Node.DCSUCoordinates))
                    {
                        // We have a unit conversion
                        var (xDscu, yDscu) = (reader.ReadInt16(), reader.ReadInt16());
                        var (x, y) = converter!.DscuToACU(xDscu, yDscu);
                        node.Point = new IHOPoint2(x, y);
                    }
                    else
                    {
                        // The coordinates are already in ACU
                        var (x, y) = (reader.ReadInt32(), reader.ReadInt32());
                        // Full-precision coordinates are stored as read, with no conversion.
                        node.Point = new IHOPoint2(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Edges need the node list complete, because each edge resolves its two node pointers
        /// immediately.
        /// </summary>
        internal void DecodeEdgeRecords(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;

            for (uint i = 0; i < EdgesDetail!.RecordCount; i++)
            {
                // Empty edges are kept too, so edge pointers from line and area features keep
                // matching list positions.
                var edge = new EdgeRecord(i);
                edges.Add(edge);

                // 5.67 Spatial record template
                (bool emptyRecord, byte controls) = this.ReadSpatialAttributes(reader, edge);

                if (!emptyRecord)
                {
                    Control.Edge edgeControl = (Control.Edge)controls;
                    // Only the orientation comes from the control byte; the node pointers are
                    // stored in file order either way.
                    edge.Orientation = edgeControl.HasFlag(Control.Edge.PointersReversed) ? Orientation.Reverse : Orientation.Forward;

                    // Need to decode the two connectednodes
                    var startNodeRef = (int)NP_Type!.Read(reader);
                    edge.Point1 = RecordAt(nodes, startNodeRef, reader, "node");
                    var endNodeRef = (int)NP_Type.Read(reader);
                    edge.Point2 = RecordAt(nodes, endNodeRef, reader, "node");

                    // Without HasVertices the edge consists of its two end nodes only.
                    if (edgeControl.HasFlag(Control.Edge.HasVertices))
                    {
                        // Has this edge got 255 or more vertices?
                        ushort vertexCount = 0;
                        // The flag picks the width of the vertex count: two bytes when set,
                        // otherwise one byte, which caps the count at 255.
                        if (edgeControl.HasFlag(Control.Edge.MoreThan255Vertices))
                        {
                            vertexCount = reader.ReadUInt16();
                        }
                        else
                        {
                            vertexCount = reader.ReadByte();
                        }

                        // Must follow the assignment of Point1, because relative vertex formats
                        // start from the start node's point when no vertex exists yet.
                        this.DecodeEdgeVertices(reader, edge, vertexCount);
                    }
                }
            }
        }

        /// <summary>
        /// Extract the Z-type from the flags param
        /// </summary>
        private static uint ZTypeIndicator(uint flags) => (flags & arcZTypeMask) >> 1;

        /// <summary>
        /// Builds one ArcRecord per counted arc with zero-based ids, so arc pointers in line and
        /// area features resolve by list position.
        /// </summary>
        internal void DecodeArcRecords(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;

            for (uint i = 0; i < ArcsDetail!.RecordCount; i++)
            {
                // The loop index becomes the record id, matching the pointer value that refers to
                // it.
                var arc = new ArcRecord(i);
                this.arcs.Add(arc);
            }
        }

        /// <summary>
        /// 3D records use a different empty bit from nodes and edges, so emptyBit 4 is passed to
        /// ReadSpatialAttributes below.
        /// </summary>
        internal void DecodeThreeDRecords(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;
            for (uint i = 0; i < ThreeDsDetail!.RecordCount; i++)
            {
                var td = new ThreeDRecord(i);
                threeDs.Add(td);

                // 5.68 - Three-dimensional record template
                (bool emptyRecord, byte controls) = this.ReadSpatialAttributes(reader, td, 4);

                // With bit 4 as the empty flag, a control byte of 0x10 marks an empty 3D record
                // and nothing more is read for it.
                if (!emptyRecord)
                {
                    Control.ThreeD tdControl = (Control.ThreeD)controls;
                    // Mirrors the node rule: the DSCU flag selects compact 16-bit coordinates that
                    // need conversion.
                    var useDscu = tdControl.HasFlag(Control.ThreeD.DCSUCoordinates);
                    // The z width comes from bits 1 and 2 of the control byte: a control byte of
                    // 0x05 masks to 0x04 and shifts to indicator 2.
                    VariDecoder zType = VariDecoder.FromIndicator(ZTypeIndicator(controls), true);

                    // Points per record are counted in two bytes, up to 65535.
                    var cnt = reader.ReadUInt16();
                    for (int p = 0; p < cnt; p++)
                    {
                        // The DSCU branch reads four bytes plus z per point, the ACU branch eight
                        // bytes plus z; z is never converted.
                        if (useDscu)
                        {
                            // values in DSCD
                            var (xDscu, yDscu) = (reader.ReadInt16(), reader.ReadInt16());
                            var z = (int)zType.Read(reader);

                            var (x, y) = converter!.DscuToACU(xDscu, yDscu);

                            td.Points.Add(new IHOPoint3(x, y, z));
                        }
                        else
                        {
                            // The coordinates are already in ACU
                            var (x, y) = (reader.ReadInt32(), reader.ReadInt32());
                            var z = (int)zType.Read(reader);
                            td.Points.Add(new IHOPoint3(x, y, z));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base features must be decoded before feature records, which copy from them by base
        /// pointer.
        /// </summary>
        internal void DecodeBaseFeatureRecords(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;

            try
            {

                // The count comes from the header, but a zero object label can end the loop early.
                for (int i = 0; i < BaseFeaturesDetail!.RecordCount; i++)
                {
                    var baseFeat = new BaseFeatureRecord();
                    this.baseFeatures.Add(baseFeat);

                    // 5.70 Base feature record template
                    var pos = (int)OAC_Type!.Read(reader); // could be lookup or code value
                    // In lookup mode the value read is a table index, resolved below to the object
                    // half of a code pair.
                    if (OAC_Type == VariDecoder.U8)
                    {
                        // Index 0 is the Null placeholder, so a zero lookup is invalid data and
                        // throws rather than being treated as a label.
                        if (pos == 0)
                        {
                            throw new InvalidDataException($"Byte {reader.BaseStream.Position - OAC_Type.ByteCount}: invalid object label lookup at position");
                        }
                        // RecordAt also throws when the index is past the last code pair.
                        var oc = RecordAt(this.objectAttributes, pos, reader, "object label");
                        baseFeat.ObjectLabel = oc.Object;
                    }
                    else
                    {
                        // In two-byte mode the value read is the object label itself.
                        baseFeat.ObjectLabel = pos; // we already have the object id
                    }

                    // Test end of stream
                    if (baseFeat.ObjectLabel == 0)
                    {
                        // A zero label ends the whole section: the zero-label record stays in the
                        // list and any remaining counted base features are not read.
                        return;
                    }

                    // Attributes per base feature are counted in one byte, so at most 255.
                    var nAttrs = reader.ReadByte();
                    for (int t = 0; t < nAttrs; t++)
                    {
                        this.ReadAttribute(reader, baseFeat);
                    }
                }
            }
            finally
            {

            }
        }

        /// <summary>
        /// Feature records depend on every list filled so far and on the base features for their
        /// object data.
        /// </summary>
        internal void DecodeFeatureRecords(BinaryReader reader)
        {
            var start = reader.BaseStream.Position;

            try
            {
                // each feature record holds at least a base pointer and a control byte
                if (reader.BaseStream.CanSeek)
                {
                    // A cheap bound on seekable streams: every record needs at least a base
                    // pointer and a control byte. With 100 bytes left and two-byte base pointers
                    // at most 33 records fit, so a count of 40 is reported and nothing is decoded.
                    var remaining = reader.BaseStream.Length - reader.BaseStream.Position;
                    if (IndividualFeaturesDetail!.RecordCount > remaining / (BP_Type!.ByteCount + 1))
                    {
                        this.DecodeErrors.Add($"Byte {reader.BaseStream.Position}: feature record count {IndividualFeaturesDetail.RecordCount} exceeds the remaining data");
                        return;
                    }
                }

                // preload all the records so we can resolve the pointers to
                // base features.
                for (uint i = 0; i < IndividualFeaturesDetail!.RecordCount; i++)
                {
                    // Ids are zero-based positions combined with the header's agency, matching how
                    // feature pointers refer to features.
                    var recordId = new ObjectID(dsgi.DataSetIdentification.AGEN, i, 0, 0ul);
                    this.features.Add(new FeatureRecord(recordId));
                }

                // Every feature was preloaded first, so pointers to later features in
                // ReadFeaturePointers resolve by index.
                for (int i = 0; i < IndividualFeaturesDetail!.RecordCount; i++)
                {
                    // 6.61 - Feature record template
                    // Find the base feature
                    var feature = this.features[i];
                    // The base pointer is read at the base feature width and must name an already
                    // decoded base feature.
                    var bp = (int)BP_Type!.Read(reader);

                    // An unknown base pointer stops the section; the remaining preloaded features
                    // stay in the list carrying only their ids.
                    if (bp >= this.baseFeatures.Count)
                    {
                        this.DecodeErrors.Add($"Byte {reader.BaseStream.Position - BP_Type.ByteCount}: unknown base pointer for feature {i}");
                        return;
                    }

                    var baseFeat = this.baseFeatures[bp];
                    // Copied before the empty check, so even skipped features carry their base
                    // object data.
                    feature.UpdateFromBase(baseFeat);

                    // A single control byte holds the empty flag, the primitive bits, the group
                    // flag and the relationship flags.
                    var controls = reader.ReadByte();
                    Control.Feature featureControl = (Control.Feature)controls;

                    // Check the deleted flag
                    if (featureControl.HasFlag(Control.Feature.EmptyRecord))
                    {
                        // A skipped feature reads no pointers, so the next record starts right
                        // after this control byte.
                        continue; // Not *quite* right, goes against the standard, but it does mean that deleted features can be removed
                    }

                    // The primitive sits in bits 1 to 3: control byte 0x0B is 0b1011, shifted
                    // right once gives 0b101, and masking with 7 leaves 5.
                    var primitive = (controls >> 1) & 7;
                    feature.RecordDetails.ObjectGeometricPrimitive = (GeometricPrimitive)primitive;

                    // Group 1 is set either by the explicit flag or for area features whose object
                    // label FeatureMeta.IsGroup1 accepts.
                    if (featureControl.HasFlag(Control.Feature.Group1) ||
                         (FeatureMeta.IsGroup1(baseFeat.ObjectLabel) && feature.RecordId.ObjectGeometricPrimitive == GeometricPrimitive.Area))
                    {
                        // "Bathymetric objects that are strictly overlapping may not appear on the same base cell" and are thus flagged as group1
                        feature.RecordDetails.FeatureGroup = 1;
                    }

                    // Read the pointers
                    switch (feature.RecordId.ObjectGeometricPrimitive)
                    {
                        // Each primitive has its own pointer layout, so this switch decides how
                        // many bytes the record consumes.
                        case GeometricPrimitive.Point:
                            this.ReadPointVectorPointers(reader, feature);
                            break;
                        case GeometricPrimitive.Line:
                            this.ReadLineVectorPointers(reader, feature);
                            break;
                        case GeometricPrimitive.Area:
                            this.ReadAreaVectorPointers(reader, feature);
                            break;
                        case GeometricPrimitive.Volume:
                            // Volume features are stored as point primitives linked to a single 3D
                            // record.
                            feature.RecordDetails.ObjectGeometricPrimitive = GeometricPrimitive.Point;
                            this.Read3DVectorPointers(reader, feature);
                            break;
                        default:
                            // Any other primitive value reads no pointers and is marked Unknown.
                            feature.RecordDetails.ObjectGeometricPrimitive = GeometricPrimitive.Unknown;
                            break;
                    }

                    // Feature pointers follow only for master/slave features, object labels 400
                    // and 401, or routing cells with the intra-dataset flag; otherwise the record
                    // ends here.
                    var isMasterSlave = featureControl.HasFlag(Control.Feature.NominatedMaster);
                    var isGeoAidsText = feature.RecordId.ObjectLabel == 400 || feature.RecordId.ObjectLabel == 401;
                    var isCollection = this.dsgi.DataSetIdentification.IsRoutingCell &&
                        featureControl.HasFlag(Control.Feature.IntraDataSetRelationship);

                    // Master/slave or GEOAID text or routing collection
                    if (isMasterSlave || isGeoAidsText || isCollection)
                    {
                        // Read feature pointers
                        this.ReadFeaturePointers(reader, feature, isMasterSlave);
                    }
                }
            }
            finally
            {

            }
        }

        // 7.3.2.1
        internal void DecodeNameRecords(BinaryReader reader)
        {
            // The name section starts with the two header records: a name byte and a four-byte id
            // each, stored with version 0 and an Insert instruction.
            dsgi.RecordDetails = new VectorRecordID((RecordName)reader.ReadByte(), reader.ReadUInt32(), 0, 0ul, UpdateInstruction.Insert, 0);
            dsgr.RecordDetails = new VectorRecordID((RecordName)reader.ReadByte(), reader.ReadUInt32(), 0, 0ul, UpdateInstruction.Insert, 0);

            var start = reader.BaseStream.Position;

            for (int i = 0; i < nodes.Count; i++)
            {
                // Loops run over the in-memory lists, not the NameBytes values; only node entries
                // carry a name byte, and it replaces the name set during node decoding.
                nodes[i].RecordDetails.RecordName = (RecordName)reader.ReadByte();
                nodes[i].RecordDetails.RecordIdentificationNumber = reader.ReadUInt32();
                nodes[i].RecordDetails.RecordVersion = reader.ReadUInt16();
            }

            start = reader.BaseStream.Position;

            for (int i = 0; i < edges.Count; i++)
            {
                // Edge, arc and 3D entries each hold a four-byte id and a two-byte version, six
                // bytes per record.
                edges[i].RecordDetails.RecordIdentificationNumber = reader.ReadUInt32();
                edges[i].RecordDetails.RecordVersion = reader.ReadUInt16();
            }

            start = reader.BaseStream.Position;

            for (int i = 0; i < arcs.Count; i++)
            {
                arcs[i].RecordDetails.RecordIdentificationNumber = reader.ReadUInt32();
                arcs[i].RecordDetails.RecordVersion = reader.ReadUInt16();
            }

            start = reader.BaseStream.Position;

            for (int i = 0; i < threeDs.Count; i++)
            {
                threeDs[i].RecordDetails.RecordIdentificationNumber = reader.ReadUInt32();
                threeDs[i].RecordDetails.RecordVersion = reader.ReadUInt16();
            }

            // 7.3.2.2.2
            for (int i = 0; i < features.Count; i++)
            {
                // Feature entries hold an id and version followed by an ObjectID read as a
                // two-byte, a four-byte and a two-byte value, fourteen bytes per record.
                features[i].RecordDetails.RecordIdentificationNumber = reader.ReadUInt32();
                features[i].RecordDetails.RecordVersion = reader.ReadUInt16();

                features[i].ObjectDetails = new ObjectID(
                    reader.ReadUInt16(),
                    reader.ReadUInt32(),
                    reader.ReadUInt16(),
                    0
                );
            }
        }

        /// <summary>
        /// MakePointers runs on every record while the lists are intact; features come last so the
        /// vectors they reference are already set up.
        /// </summary>
        internal void PopulateDataSetRecords()
        {
            nodes.ForEach(n => n.MakePointers());
            edges.ForEach(e => e.MakePointers());
            arcs.ForEach(a => a.MakePointers());
            threeDs.ForEach(td => td.MakePointers());
            features.ForEach(f => f.MakePointers());

            // Vectors are appended in kind order, nodes, edges, arcs, 3D, so their order in
            // DataSet.Vectors follows the file layout.
            DataSet.Vectors.AddRange(nodes);
            DataSet.Vectors.AddRange(edges);
            DataSet.Vectors.AddRange(arcs);
            DataSet.Vectors.AddRange(threeDs);
            DataSet.Features.AddRange(features);

            // After clearing, pointer resolution through RecordAt is no longer possible and a
            // second call adds nothing.
            nodes.Clear();
            edges.Clear();
            arcs.Clear();
            threeDs.Clear();
            features.Clear();
        }

        /// <summary>
        /// Decode the edge vertices. The way to decode
        /// these is undocumented in the S-57 edtion 3.1 spec, but is
        /// guesstimated by referencing section 7.7, and extracting the
        /// algorithm from GDAL assuming that is correct.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="record"></param>
        /// <param name="count"></param>
        private void DecodeEdgeVertices(BinaryReader reader, EdgeRecord record, ushort count)
        {
            // The last control code is carried across the whole edge through ref and starts at
            // zero for each edge.
            byte control = 0;

            // The count is only checked between sequences, so a multi-vertex sequence is always
            // read whole and can leave Vertices longer than count.
            while (record.Vertices.Count < count)
            {
                // The first byte selects the format: four reserved values name a sequence format,
                // and any other value is a packed short vector or a control code.
                byte code = reader.ReadByte();
                switch (code)
                {
                    // 5.85 ACU-low precision (double) ACU (X,Y) vector format 
                    case 0xFF:
                        ReadACUVector(reader, record);
                        break;
                    // 5.89 ACU-full precision (int) ACU (X, Y) vector format
                    case 0xEE:
                        ReadAbsoluteACUSequence(reader, record);
                        break;
                    // 5.87 DSCU-short precision (int to DSCU conversion) (X, Y) vector format
                    case 0xFE:
                        ReadAbsoluteDSCUSequence(reader, record);
                        break;
                    // 5.86 DSCU-long precision (double to DSCU conversion) (X, Y) vector format
                    case 0xEF:
                        ReadDSCULongVectorSequence(reader, record);
                        break;
                    // 5.87 DSCU-short precision (double to DSCU conversion) (X, Y) vector format
                    default:
                        ReadDSCUShortVector(reader, record, code, ref control);
                        break;
                }
            }
        }

        /* Read spatial record template attributes. Return a
         * boolean indicating if it is an empty structure if
         * the code is enabled. Otherwise return the encoded
         * byte controls.
         */
        private (bool isEmpty, byte controls) ReadSpatialAttributes(BinaryReader reader, SpatialRecord spatial, int emptyBit = 2)
        {
            // The control byte is always consumed, even for empty records.
            byte controls = reader.ReadByte();

            // Default emptyBit 2 gives mask 0x04 for nodes and edges; 3D records pass 4, giving
            // 0x10.
            uint emptyCode = 1U << emptyBit;

            if ((controls & emptyCode) > 0)
            {
                return (true, controls);
            }

            SpatialAttribute control = (SpatialAttribute)controls;

            // Optional attributes follow in this fixed order, each present only when its flag is
            // set: one byte, two bytes and one byte.
            if (control.HasFlag(SpatialAttribute.HasHORDAT))
            {
                var hordat = reader.ReadByte();
                spatial.AttributeSet.Add(400, new IHOAttrValue(IHOAttribute.HORDAT, hordat.ToString()));
            }

            if (control.HasFlag(SpatialAttribute.HasPOSACC))
            {
                var posacc = reader.ReadUInt16();
                spatial.AttributeSet.Add(401, new IHOAttrValue(IHOAttribute.POSACC, posacc.ToString()));
            }

            if (control.HasFlag(SpatialAttribute.HasQUAPOS))
            {
                var quapos = reader.ReadByte();
                spatial.AttributeSet.Add(402, new IHOAttrValue(IHOAttribute.QUAPOS, quapos.ToString()));
            }

            return (false, controls);
        }

        /* The edge vertices aren't in S57. They're missing! Make them up
         * for now.
         */
        #region Edge/vertex decoding functions

        /// <summary>
        /// 5.85 - ACU-LOW Precision (double) ACU (X,Y) Vector format
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="record"></param>
        private void ReadACUVector(BinaryReader reader, EdgeRecord record)
        {
            // A nonzero leading byte ends the call after consuming just that byte;
            // DecodeEdgeVertices then reads the next code.
            var mbz = reader.ReadByte();
            if (mbz > 0)
            {
                return;
            }

            // Deltas are chained from the last vertex, or from the start node when the edge has
            // none yet.
            var previous = PreviousPt(record);

            // 8-bit repeat number
            var repeat = reader.ReadByte();
            // Each repeat reads a pair of 16-bit deltas in ACU, four bytes per vertex.
            for (int i = 0; i < repeat; i++)
            {
                var dx = reader.ReadInt16();
                var dy = reader.ReadInt16();

                var pt = previous.OffsetBy(dx, dy);
                record.Vertices.Add(pt);
                previous = pt;
            }
        }

        /// <summary>
        /// 5.89 - ACU-Full Precision (int) ACU (X, Y) vector format
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="record"></param>
        private void ReadAbsoluteACUSequence(BinaryReader reader, EdgeRecord record)
        {
            // 8-bit repeat number
            var repeat = reader.ReadByte();
            // Each repeat reads eight bytes of absolute coordinates; earlier vertices play no
            // part.
            for (int i = 0; i < repeat; i++)
            {
                var x = reader.ReadInt32();
                var y = reader.ReadInt32();

                record.Vertices.Add(new IHOPoint2(x, y));
            }
        }

        /// <summary>
        /// 5.87 - DSCU-short precision (int to DSCU conversion) (X, Y) vector format
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="record"></param>
        private void ReadAbsoluteDSCUSequence(BinaryReader reader, EdgeRecord record)
        {
            // 8-bit repeat number
            var repeat = reader.ReadByte();
            // Each repeat reads four bytes of absolute DSCU coordinates.
            for (int i = 0; i < repeat; i++)
            {
                var xDscu = reader.ReadInt16();
                var yDscu = reader.ReadInt16();

                // DscuToACU converts absolute positions, unlike DscuToACUVector, which the
                // relative formats use.
                var (x, y) = converter!.DscuToACU(xDscu, yDscu);
                record.Vertices.Add(new IHOPoint2(x, y));
            }
        }

        /// <summary>
        /// 5.86 - DSCU-long precision (double to DSCU conversion) (X, Y) vector format
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="record"></param>
        private void ReadDSCULongVectorSequence(BinaryReader reader, EdgeRecord record)
        {
            // Relative like ReadACUVector, but each step is a pair of signed bytes in DSCU, so a
            // single step spans -128 to 127 units before conversion.
            var previous = PreviousPt(record);

            // 8-bit repeat number
            var repeat = reader.ReadByte();
            for (int i = 0; i < repeat; i++)
            {
                var xDscu = reader.ReadSByte();
                var yDscu = reader.ReadSByte();

                // Each delta is converted on its own before being applied to the chained previous
                // point.
                var (dx, dy) = converter!.DscuToACUVector(xDscu, yDscu);

                var pt = previous.OffsetBy(dx, dy);
                record.Vertices.Add(pt);
                previous = pt;
            }
        }
        #endregion /* Edge/vertex decoding functions */

        /* Bitshift the flags and x/yopr codes */
        private static (uint, uint) SplitAndShiftByte(uint b) => (b >> 4, b & 0x0F);

        /// <summary>
        /// A nibble of 14 or 15 in either half marks a control code rather than a vector.
        /// </summary>
        private static bool IsControlCode(uint hi, uint lo) => hi >= 14 || lo >= 14;

        private void ReadDSCUShortVector(BinaryReader reader, EdgeRecord record, byte vector, ref byte control)
        {
            // Splits the byte into high and low nibbles: 0xE5 gives (14, 5).
            var (hi, lo) = SplitAndShiftByte(vector);

            /* DSCU-short precision (double -> int conversion) (X, Y) vector format
             *    - GDAL has this working. It wasn't in S57!
             *    - This implementation is based on the S-100 UFF file test data edition 1.3.3
             * 
             * 7.7.3.1 Vector Skeleton Byte Bit Assembly
             * Bits 0-3 the absolute value of vector x 
             * Bits 4-7 the absolute value of vector y
             * 
             * Import what GDAL does:
             * If hi or lo > 13, this is a control code. This is because 14 (IF) and 15 (Else) are
             * control codes, so you know there must be two bytes added. The sign is
             * controlled by the control bytes.
             *
             * Otherwise, this *is* a control byte. The absolute value is in hi
             * the sign of the value is negative in the next byte.
             * You know this because positive values encoded have a magnitude of more than 14 from
             * the control codes - so were ignored, because all bits set would not be legal. That means
             * anything under 14 is negative the same way other vector codes are.
             */

            // Is this a control code, or a vector within it?
            if (IsControlCode(hi, lo))
            {
                // the control/flag code - used to decode the _next_ sequence
                control = vector;
                // A control code adds no vertex; it is kept through ref and shapes every following
                // short vector of this edge.
                return;
            }

            // it's a vector
            var (nX, nY) = (hi, lo);
            // Both directions start positive and are negated only by the control rules below.
            int sign = 1; // set the direction from the control code in the control bytes unless they are empty
            int signy = 1; // set the direction from the control code in the control bytes unless they are empty

            // While no control code has been seen the control is 0, so its flags are empty and the
            // else branch below makes x negative.
            var (hiControl, loControl) = SplitAndShiftByte(control);

            // bit shift == 0, 4, 5, 6, 7, if set the vector next will be negative
            DSCUShortData ctrl;
            // With a high nibble of 14 or 15 the flags sit in the low nibble, and 15 makes y
            // negative; x stays positive.
            if (hiControl >= 14)
            {
                ctrl = (DSCUShortData)loControl;
                if (hiControl == 15) signy = -1;
            }
            else
            {
                // Otherwise the flags sit in the high nibble, x is negative, and a low nibble of
                // 15 makes y negative.
                ctrl = (DSCUShortData)hiControl;
                sign = -1;
                if (loControl == 15) signy = -1;
            }

            // Mx and My double the magnitude with a one-bit shift; Ax and Ay add one before that
            // shift.
            var bitShiftX = ctrl.HasFlag(DSCUShortData.Mx) ? 1 : 0;
            var bitShiftY = ctrl.HasFlag(DSCUShortData.My) ? 1 : 0;
            var bitShiftAx = ctrl.HasFlag(DSCUShortData.Ax) ? 1 : 0;
            var bitShiftAy = ctrl.HasFlag(DSCUShortData.Ay) ? 1 : 0;


            // if x/b are set to binary mult of 3, x/y = true and the x decode offset will be positive
            if (bitShiftX == 0 && nX < 7)
            {
                // Without doubling, nibbles below 7 are lifted by 14 into the range 14 to 20:
                // nibble 2 becomes 16.
                nX = nX + 0x0E;
            }

            if (bitShiftY == 0 && nY < 7)
            {
                nY = nY + 0x0E;
            }

            // Only change decoding for each value when needed, since the
            // x/y might be encoded differently.
            var x = sign * ((nX + bitShiftAx) << bitShiftX);
            var y = signy * ((nY + bitShiftAy) << bitShiftY);

            // Example: control 0xE5 gives flags 5 (My and Ay) with both signs positive; vector
            // 0x23 gives x = 2 + 14 = 16 and y = (3 + 1) << 1 = 8. The delta is then converted and
            // chained, adding one vertex per call.
            var (dx, dy) = converter!.DscuToACUVector(x, y);
            var vo = PreviousPt(record);
            var pt = vo.OffsetBy(dx, dy);
            record.Vertices.Add(pt);
        }

        /// <summary>
        /// Every pointer lookup passes through here: a negative index or one at or past the count
        /// throws InvalidDataException with the current stream position.
        /// </summary>
        private static T RecordAt<T>(List<T> records, int index, BinaryReader reader, string kind)
        {
            if (index < 0 || index >= records.Count)
            {
                throw new InvalidDataException($"Byte {reader.BaseStream.Position}: invalid {kind} pointer {index}");
            }
            return records[index];
        }

        /// <summary>
        /// Relative formats chain from the last decoded vertex, or from the start node's point for
        /// the first vertex.
        /// </summary>
        private IHOPoint2 PreviousPt(EdgeRecord record)
        {
            if (record.Vertices.Count > 0)
            {
                return record.Vertices.Last();
            }

            // Relies on DecodeEdgeRecords setting Point1 before any vertex is decoded.
            return record.Point1!.Point;
        }

        #region Base & feature decoding/attribute decoding functions

        private void ReadAttribute(BinaryReader reader, BaseFeatureRecord record)
        {
            var startOfStream = reader.BaseStream.Position;

            // decode the attribute
            int attr = 0;
            // Attribute codes use the same width as base feature labels, either a lookup index or
            // a raw code.
            var oc = OAC_Type!.Read(reader);
            if (this.CodesLookupDefined)
            {
                // Zero is the placeholder entry and anything at or past the table size lies
                // outside it; both throw.
                if (oc == 0 || oc >= this.objectAttributes.Count)
                {
                    throw new InvalidDataException($"Byte {reader.BaseStream.Position - OAC_Type.ByteCount}: invalid attribute lookup {oc}");
                }
                // Only the Attribute half of the pair is used here; base feature labels use the
                // Object half.
                attr = this.objectAttributes[(int)oc].Attribute;
            }
            else
            {
                attr = (int)oc;
            }

            IHOAttribute attribute = (IHOAttribute)attr;
            // The reader consumes the value bytes, whose layout depends on the attribute and on
            // the lexical levels from the header.
            var attributeDef = this.attributeReader!.ReadAttribute(attribute, reader);
            record.AttributeSet.Add(attributeDef);
        }

        /* There's a doubling up of elements here, but work with what we have */
        private void ReadPointVectorPointers(BinaryReader reader, FeatureRecord record)
        {
            // A point feature has exactly one node pointer, read at the node width.
            var np = (int)NP_Type!.Read(reader);
            var node = RecordAt(this.nodes!, np, reader, "node");
            // The linkage gets a default pointer, so no orientation, usage or mask is recorded.
            record.SpatialLinks.Add(new SpatialLinkage(node, default));
        }

        private void ReadLineVectorPointers(BinaryReader reader, FeatureRecord record)
        {
            // Pointer entries are counted in two bytes; each is a flags byte followed by an arc or
            // edge pointer at that kind's width.
            var cnt = reader.ReadUInt16();
            for (int i = 0; i < cnt; i++)
            {
                FeaturePtr flags = (FeaturePtr)reader.ReadByte();
                SpatialRecord spatialRecord;
                if (flags.HasFlag(FeaturePtr.IsArcCurvePointer))
                {
                    var ap = (int)AP_Type!.Read(reader);
                    spatialRecord = RecordAt(this.arcs!, ap, reader, "arc");
                }
                else
                {
                    var ep = (int)EP_Type!.Read(reader);
                    spatialRecord = RecordAt(this.edges!, ep, reader, "edge");
                }

                // Orientation and masking come from the same flags byte that chose between arc and
                // edge.
                Orientation orientation = flags.HasFlag(FeaturePtr.IsReversed) ? Orientation.Reverse : Orientation.Forward;
                MaskIndicator masking = flags.HasFlag(FeaturePtr.IsNotMasked) ? MaskIndicator.NoMask : MaskIndicator.Mask;
                // Line features mark every linked edge or arc as exterior, while area features use
                // interior for the same flags.
                SpatialPointer pointer = new SpatialPointer(0, orientation, UsageIndicator.Exterior, masking);

                record.SpatialLinks.Add(new SpatialLinkage(spatialRecord, pointer));
            }
        }

        /// <summary>
        /// The same layout as line pointers; only the usage indicator differs.
        /// </summary>
        private void ReadAreaVectorPointers(BinaryReader reader, FeatureRecord record)
        {
            var cnt = reader.ReadUInt16();
            for (int i = 0; i < cnt; i++)
            {
                var flags = (FeaturePtr)reader.ReadByte();
                SpatialRecord spatialRecord;
                if (flags.HasFlag(FeaturePtr.IsArcCurvePointer))
                {
                    var ap = (int)AP_Type!.Read(reader);
                    spatialRecord = RecordAt(this.arcs!, ap, reader, "arc");
                }
                else
                {
                    var ep = (int)EP_Type!.Read(reader);
                    spatialRecord = RecordAt(this.edges!, ep, reader, "edge");
                }

                Orientation orientation = flags.HasFlag(FeaturePtr.IsReversed) ? Orientation.Reverse : Orientation.Forward;
                MaskIndicator masking = flags.HasFlag(FeaturePtr.IsNotMasked) ? MaskIndicator.NoMask : MaskIndicator.Mask;
                SpatialPointer pointer = new SpatialPointer(0, orientation, UsageIndicator.Interior, masking);

                record.SpatialLinks.Add(new SpatialLinkage(spatialRecord, pointer));
            }
        }

        private void Read3DVectorPointers(BinaryReader reader, FeatureRecord record)
        {
            // One 3D pointer at the 3D width; sounding-type volume features link to exactly one 3D
            // record.
            var tp = (int)TP_Type!.Read(reader);
            var td = RecordAt(this.threeDs!, tp, reader, "3D");

            record.SpatialLinks.Add(new SpatialLinkage(td, default));
        }

        private void ReadFeaturePointers(BinaryReader reader, FeatureRecord record, bool masterSlave)
        {
            // The extended layout widens the count to the individual feature width; otherwise it
            // is a single byte, so at most 255 entries.
            var cnt = (this.isCmrExtended ? IP_Type : VariDecoder.FromBytes(1))!.Read(reader);
            for (int i = 0; i < cnt; i++)
            {
                var flags = reader.ReadByte();
                // Bit 0 clear means a pointer to a feature in this dataset, resolved against the
                // preloaded features list, so forward references work.
                if ((flags & 1) == 0)
                {
                    var fp = (int)IP_Type!.Read(reader);
                    var feature = RecordAt(this.features, fp, reader, "feature");
                    // The relationship is chosen per feature from the NominatedMaster flag, not
                    // per entry.
                    Relationship relationship = masterSlave ? Relationship.Master : Relationship.Slave;
                    var pointer = new FeaturePointer(0, relationship, $"From CM/93: {this.dsgi.ChartTitle}");
                    record.OtherFeatures.Add(new FeatureLinkage(feature, pointer));
                }
                else
                {
                    // Bit 0 set means eight bytes are consumed so the next entry starts at the
                    // right position; no linkage is added.
                    var objId = reader.ReadBytes(8);
                }
            }
        }
        #endregion

        [System.Diagnostics.Conditional("DEBUG")]
        private void dump(string s) { }

        /// <summary>
        /// Flags for the short vector nibble: Ay and Ax add one to a magnitude, My and Mx double
        /// it, and the values 1, 2, 4 and 8 fill the four bits of a nibble.
        /// </summary>
        [Flags]
        private enum DSCUShortData : byte
        {
            Ay = 0x01,
            Ax = 0x02,
            My = 0x04,
            Mx = 0x08,
        }
    }
}
