/*
 * Decodes one binary chart update file into an UpdateDataSet of node, edge, 3D and feature
 * records. Decode first reads the general information header, whose flags decide how every later
 * record is parsed: S-57 or implicit record IDs, 32-bit or converted 16-bit coordinates, the z
 * encoding, and which decoder reads feature pointer counts. Only after that does it build the
 * attribute reader from the base cell's lexical levels and loop over the records, dispatching each
 * one by its header type. Node, edge and 3D records share one running ID counter and features use
 * another; neither counter is reset between calls.
 */
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoding;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using System;
using static Quamero.Data.CM93.Decoding.Control;
using Quamero.Data.CM93.Dictionary;
using Quamero.Data.CM93.Records;
using Quamero.Data.IHO.Tools;
using System.IO;
using System.Text;

namespace Quamero.Data.CM93.Decoders
{
    public class UpdateDecoder
    {
        /// <summary>
        /// Records from every Decode call accumulate here, since nothing in this class clears it.
        /// </summary>
        public UpdateDataSet Update { get; } = new UpdateDataSet();

        /// <summary>
        /// Set by DecodeGeneralInformation. Features take their agency from it, and feature
        /// pointers take their comment text from it.
        /// </summary>
        private UpdateGeneralInformationRecord ugi;

        private readonly AttributeInfo attributeInfo;

        private readonly BaseDataSet baseCell;

        private readonly UnitConverter unitConverter;

        /// <summary>
        /// Created in Decode after the header is read, and every ReadAttributes call depends on it.
        /// </summary>
        private AttributeReader attributeReader;

        /// <summary>
        /// True when the file begins with a zero length word. It selects the U32 decoder instead of
        /// U8 for the index and count of feature pointers.
        /// </summary>
        private bool isCmrExtended;

        private uint allRecordsCount;

        /// <summary>
        /// True when the header flag byte is 0. Record headers and vector IDs then carry an
        /// explicit name byte plus a 32-bit ID instead of a bare ID.
        /// </summary>
        private bool s57RecordIDs;

        /// <summary>
        /// True when the header flag byte is 0. Coordinates are then two Int32 values; otherwise
        /// they are two Int16 values passed through the unit converter.
        /// </summary>
        private bool acuForXY;

        private VariDecoder zDecoder;

        /// <summary>
        /// Node, edge and 3D records share this counter, so their IDs follow file order; for
        /// example, node, edge, node get 0, 1 and 2.
        /// </summary>
        private uint spatialUid;

        private uint featureUid;

        public UpdateDecoder(AttributeInfo attributeInfo, BaseDataSet baseCell, UnitConverter converter)
        {
            this.attributeInfo = attributeInfo;
            this.baseCell = baseCell;
            unitConverter = converter;
        }

        /// <summary>
        /// Parse errors propagate out as exceptions, so a normal return is always true. The reader
        /// is built with leaveOpen set, so the caller's stream stays open.
        /// </summary>
        public bool Decode(Stream input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            using (var reader = new BinaryReader(input, Encoding.UTF8, true))
            {
                DecodeGeneralInformation(reader);

                // Needs the base cell's lexical levels, so baseCell must already hold its general
                // information record. The reader is created before any record is read because
                // attributes appear in every record body.
                attributeReader = new AttributeReader(attributeInfo,
                    baseCell.DataSetGeneralInformationRecord.DataSetStructureInformation.LexicalLevelATTF,
                    baseCell.DataSetGeneralInformationRecord.DataSetStructureInformation.LexicalLevelNATF);

                DecodeUpdates(reader);
            }

            return true;
        }

        internal void DecodeGeneralInformation(BinaryReader reader)
        {
            // A zero first word marks the extended layout, in which the real length follows in the
            // next two bytes.
            var recordLength = reader.ReadUInt16();
            if (recordLength == 0)
            {
                isCmrExtended = true;
                recordLength = reader.ReadUInt16();
            }

            var agen = reader.ReadUInt32();
            ugi = new UpdateGeneralInformationRecord(agen)
            {
                Version = reader.ReadByte(),
                SubVersion = reader.ReadByte(),
                FileStamp = reader.ReadUInt32(),
                BaseFileStamp = reader.ReadUInt32()
            };

            var updateSize = reader.ReadUInt32();
            // The declared size must equal the whole stream length, so the stream must hold
            // exactly this one file, starting at position 0.
            if (updateSize != reader.BaseStream.Length)
                throw new InvalidDataException($"File has wrong length. Expected {updateSize}, have {reader.BaseStream.Length}");

            allRecordsCount = reader.ReadUInt32();

            // These three header bytes fix the parsing mode for every record that follows.
            s57RecordIDs = reader.ReadByte() == 0;
            acuForXY = reader.ReadByte() == 0;
            zDecoder = VariDecoder.FromIndicator(reader.ReadByte());

            ugi.DataSetIdentification.ExchangePurpose = ExchangePurpose.Update;

            ugi.DataSetIdentification.EditionNumber = reader.ReadUInt16().ToString();
            ugi.DataSetIdentification.UpdateNumber = reader.ReadUInt16().ToString();
            ugi.DataSetIdentification.IssueDate = reader.ReadCM93Date().ToDateTime();
            ugi.DataSetIdentification.S57EditionNo = reader.ReadNullPaddedString(4);
            ugi.DataSetIdentification.ProductSpecification = reader.ReadByte();
            ugi.DataSetIdentification.ProductSpecificationEditionNo = reader.ReadNullPaddedString(4);
            ugi.DataSetIdentification.ApplicationProfileEdition = reader.ReadByte();
            ugi.SourceType = reader.ReadByte();
            ugi.DataSetIdentification.ProducingAgency = reader.ReadUInt16();
            ugi.SourceProducingAgency = reader.ReadUInt16();
            ugi.SourceId = reader.ReadNullPaddedString(20);
            ugi.DataSetIdentification.Comment = reader.ReadNullTerminatedString();

            // Skips whatever is left of the header record, measured from stream position 0. If the
            // fields already read go past recordLength, the count is negative and ReadBytes
            // throws.
            reader.ReadBytes(recordLength - (ushort)reader.BaseStream.Position);
        }

        internal void DecodeUpdates(BinaryReader reader)
        {
            // Each branch must consume exactly one record body; otherwise the next header is read
            // from the wrong offset.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var header = ReadUpdateHeader(reader);

                switch (header.RecordType)
                {
                    case UpdateRecordType.NodeRecord:
                        DecodeNodeRecord(reader, header);
                        break;

                    case UpdateRecordType.EdgeRecord:
                        DecodeEdgeRecord(reader, header);
                        break;

                    case UpdateRecordType.ThreeDRecord:
                        DecodeThreeDRecord(reader, header);
                        break;

                    case UpdateRecordType.FeatureRecord:
                        DecodeFeatureRecord(reader, header);
                        break;

                    case UpdateRecordType.IsolatedNodeRecord:
                    case UpdateRecordType.ConnectedNodeRecord:
                        // These records are skipped without decoding by advancing RecordLength
                        // bytes past the end of their header.
                        reader.BaseStream.Position += header.RecordLength;
                        break;

                    default:
                        // An unknown type aborts the decode, and records already added stay in
                        // Update.
                        throw new InvalidDataException($"Unexpected record type found: {header.RecordType}");
                }
            }
        }

        private UpdateRecordHeader ReadUpdateHeader(BinaryReader reader)
        {

            // Layout: a 4-byte length and a 1-byte type, then either a 1-byte name and 4-byte ID
            // (S-57 mode) or a 4-byte implicit ID, then a 2-byte version and a 1-byte instruction.
            // That makes 13 or 12 bytes in all.
            var header = new UpdateRecordHeader
            {
                RecordLength = reader.ReadUInt32(),
                RecordType = (UpdateRecordType) reader.ReadByte()
            };

            if (s57RecordIDs)
            {
                header.S57Name = (RecordName) reader.ReadByte();
                header.S57Id = reader.ReadUInt32();
            }
            else
            {
                header.ImplicitId = reader.ReadInt32();
            }

            header.Version = reader.ReadUInt16();
            header.UpdateInstruction = (UpdateInstruction) reader.ReadByte();

            return header;
        }

        private void DecodeNodeRecord(BinaryReader reader, UpdateRecordHeader header)
        {
            // The record is added before the Delete check, so a deletion is kept with only its
            // instruction and nothing more is read for it.
            var rec = new NodeRecord(spatialUid++) {RecordUpdateInstruction = header.UpdateInstruction};
            Update.NodeRecords.Add(rec);

            if (header.UpdateInstruction == UpdateInstruction.Delete)
                return;

            ReadAttributes(reader, rec.AttributeSet);

            // Coordinate control byte: Delete records a one-item delete with no point after it,
            // Insert and Modify read one coordinate, NoChanges leaves CoordinateControl unset, and
            // any other value throws.
            var cc = (UpdateInstruction) reader.ReadByte();
            switch (cc)
            {
                case UpdateInstruction.Delete:
                    rec.CoordinateControl = new PointerRecordControl(UpdateInstruction.Delete, 0, 1);
                    break;

                case UpdateInstruction.Insert:
                case UpdateInstruction.Modify:
                    rec.CoordinateControl = new PointerRecordControl(cc, 0, 1);
                    rec.Point = ReadCoordinate2D(reader);
                    break;

                case UpdateInstruction.NoChanges:
                    break;

                default:
                    throw new InvalidDataException($"Unexpected coordinate change: {cc}");
            }
        }

        private void DecodeEdgeRecord(BinaryReader reader, UpdateRecordHeader header)
        {
            var rec = new EdgeRecord(spatialUid++) {RecordUpdateInstruction = header.UpdateInstruction};
            Update.EdgeRecords.Add(rec);

            if (header.UpdateInstruction == UpdateInstruction.Delete)
                return;

            ReadAttributes(reader, rec.AttributeSet);

            // Unless the byte is NoChanges, two one-byte control values follow. Pointers follow
            // only when the instruction is not Delete, and there are VectorControl.Count of them.
            var vc = (UpdateInstruction) reader.ReadByte();
            if (vc != UpdateInstruction.NoChanges)
            {
                rec.VectorControl = new PointerRecordControl(vc, reader.ReadByte(), reader.ReadByte());
                if (vc != UpdateInstruction.Delete)
                {
                    for (var i = 0; i < rec.VectorControl.Count; i++)
                    {
                        var ptr = ReadPointer(reader);
                        rec.VectorPointerSet.Add(ptr);
                    }
                }
            }

            var cc = (UpdateInstruction) reader.ReadByte();
            if (cc != UpdateInstruction.NoChanges)
            {
                // The coordinate control uses two 16-bit values, and vertices follow only for
                // Insert or Modify. For example, an Insert with count 3 reads 24 bytes in ACU mode
                // or 12 bytes in 16-bit mode.
                rec.CoordinateControl = new PointerRecordControl(cc, reader.ReadUInt16(), reader.ReadUInt16());
                if (cc == UpdateInstruction.Insert || cc == UpdateInstruction.Modify)
                {
                    for (var i = 0; i < rec.CoordinateControl.Count; i++)
                    {
                        var coord = ReadCoordinate2D(reader);
                        rec.Vertices.Add(coord);
                    }
                }
            }
        }

        private void DecodeThreeDRecord(BinaryReader reader, UpdateRecordHeader header)
        {
            var rec = new ThreeDRecord(spatialUid++) {RecordUpdateInstruction = header.UpdateInstruction};
            Update.ThreeDRecords.Add(rec);

            if (header.UpdateInstruction == UpdateInstruction.Delete)
                return;

            ReadAttributes(reader, rec.AttributeSet);

            // Same layout as edge coordinates, except each point also carries a z value read by
            // zDecoder, so its size depends on the header indicator.
            var cc = (UpdateInstruction) reader.ReadByte();
            if (cc != UpdateInstruction.NoChanges)
            {
                rec.CoordinateControl = new PointerRecordControl(cc, reader.ReadUInt16(), reader.ReadUInt16());
                if (cc == UpdateInstruction.Insert || cc == UpdateInstruction.Modify)
                {
                    for (var i = 0; i < rec.CoordinateControl.Count; i++)
                    {
                        var coord = ReadCoordinate3D(reader);
                        rec.Points.Add(coord);
                    }
                }
            }
        }

        private void DecodeFeatureRecord(BinaryReader reader, UpdateRecordHeader header)
        {
            // IDs combine the update's agency with a running feature counter that starts at 0.
            var rec = new FeatureRecord(new ObjectID(ugi.DataSetIdentification.AGEN, featureUid++, 0, 0))
            {
                RecordDetails =
                {
                    RecordUpdateInstruction = header.UpdateInstruction
                }
            };

            Update.Features.Add(rec);

            var featureControl = reader.ReadByte();
            var fc = (FeatureUpdate) featureControl;

            rec.RecordDetails.ObjectLabel = reader.ReadUInt16();
            // Bits 1 to 3 of the control byte hold the geometric primitive; for example, 0x06
            // gives (0x06 >> 1) & 7 = 3.
            var geomType = (featureControl >> 1) & 0b_111;
            rec.RecordDetails.ObjectGeometricPrimitive = (GeometricPrimitive) geomType;

            // Group 1 is set either by the control flag or by FeatureMeta.IsGroup1 on the label
            // combined with an Area primitive.
            if (fc.HasFlag(FeatureUpdate.Group1) || (FeatureMeta.IsGroup1(rec.RecordDetails.ObjectLabel) && rec.RecordId.ObjectGeometricPrimitive == GeometricPrimitive.Area))
            {
                rec.RecordDetails.FeatureGroup = 1;
            }

            // Deleted and unchanged features end after the label, and no body follows them in the
            // stream.
            if (header.UpdateInstruction == UpdateInstruction.Delete ||
                header.UpdateInstruction == UpdateInstruction.NoChanges)
                return;

            if (s57RecordIDs)
            {
                // S-57 mode adds explicit object details of 2, 4 and 2 bytes before the
                // attributes.
                rec.ObjectDetails = new ObjectID(reader.ReadUInt16(), reader.ReadUInt32(), reader.ReadUInt16(), 0);
            }

            // The body comes in the order attributes, spatial pointers, feature pointers.
            // MakePointers runs last, once both pointer sets are filled.
            ReadAttributes(reader, rec.AttributeSet);

            ReadVectorUpdates(reader, rec);
            ReadFeatureUpdates(reader, fc, rec);

            rec.MakePointers();
        }

        private void ReadVectorUpdates(BinaryReader reader, FeatureRecord record)
        {
            // After the instruction byte come two 16-bit control values; a Delete carries no
            // pointers.
            var ptrControl = (UpdateInstruction) reader.ReadByte();
            if (ptrControl == UpdateInstruction.NoChanges)
                return;

            record.SpatialControl = new PointerRecordControl(ptrControl, reader.ReadUInt16(), reader.ReadUInt16());

            if (ptrControl == UpdateInstruction.Delete)
                return;

            // The primitive comes from bits 1 to 3 of the feature control byte, and each kind
            // reads its pointers differently.
            switch (record.RecordId.ObjectGeometricPrimitive)
            {
                case GeometricPrimitive.Point:
                    ReadPointFeature(reader, record);
                    break;
                case GeometricPrimitive.Line:
                    ReadLineFeature(reader, record);
                    break;
                case GeometricPrimitive.Area:
                    ReadAreaFeature(reader, record);
                    break;
                case GeometricPrimitive.Volume:
                    Read3DFeature(reader, record);
                    break;
            }
        }

        private void ReadFeatureUpdates(BinaryReader reader, FeatureUpdate control, FeatureRecord record)
        {
            var featControl = (UpdateInstruction) reader.ReadByte();
            if (featControl == UpdateInstruction.NoChanges)
                return;

            // Extended files read the pointer index and count with the U32 decoder; other files
            // use U8.
            var decoder = isCmrExtended ? VariDecoder.U32 : VariDecoder.U8;

            record.FeatureControl = new PointerRecordControl(featControl, (int) decoder.Read(reader), (int) decoder.Read(reader));
            var isMaster = control.HasFlag(Feature.NominatedMaster);
            // Records labelled 400 or 401 keep their links even when they are not the nominated
            // master.
            var isAgencyDataMaster = record.RecordId.ObjectLabel == 400 || record.RecordId.ObjectLabel == 401;

            // Pointers are always read so the stream stays in step; only kept for masters.
            if (featControl == UpdateInstruction.Delete)
                return;

            // Every pointer is consumed so the stream stays aligned, even when the link built from
            // it is discarded.
            for (var i = 0; i < record.FeatureControl.Count; i++)
            {
                // Bit 0 indicates whether the pointer uses 40- or 64-bit addressing
                if ((reader.ReadByte() & 0b1) == 0)
                {
                    // The vector ID takes 5 bytes in S-57 mode and 4 bytes otherwise.
                    var clash = RecordName.VC;
                    var clashingFeature = ReadVectorId(reader, clash);
                    // The relationship follows the record's nominated-master flag, and the
                    // pointer's comment names the data set and the update number.
                    var linkType = isMaster ? Relationship.MasterTo : Relationship.SlaveTo;
                    var pointer = new FeaturePointer(clashingFeature.RecordIdentifier, linkType,
                        $"From CM/93: {ugi.DataSetIdentification.DataSetName}, update {ugi.DataSetIdentification.UpdateNumber}");

                    var id = new ObjectID(ugi.DataSetIdentification.AGEN, 0, 0, 0);
                    // A placeholder feature that carries only the pointer's identifier.
                    var feature = new FeatureRecord(id) { RecordDetails = { RecordIdentifier = pointer.LongName } };
                    var link = new FeatureLinkage(feature, pointer);

                    if (isMaster || isAgencyDataMaster)
                        record.OtherFeatures.Add(link);
                }
                else
                {
                    // Pointers with bit 0 set are skipped as 8 bytes and not recorded.
                    reader.ReadBytes(8);
                }
            }
        }

        /// <summary>
        /// Reads a single node link, whatever SpatialControl.Count is.
        /// </summary>
        private void ReadPointFeature(BinaryReader reader, FeatureRecord record)
        {
            var link = ReadLink(reader, RecordName.VC, EntityId.Node);
            record.SpatialLinks.Add(link);
        }

        /// <summary>
        /// Each pointer starts with a flag byte that chooses arc or edge, orientation and masking;
        /// these overwrite the Forward and NotMasked defaults set by ReadLink.
        /// </summary>
        private void ReadLineFeature(BinaryReader reader, FeatureRecord record)
        {
            for (var i = 0; i < record.SpatialControl.Count; i++)
            {
                var ptr = (FeaturePtr) reader.ReadByte();
                var type = ptr.HasFlag(FeaturePtr.IsArcCurvePointer) ? EntityId.Arc : EntityId.Edge;
                var link = ReadLink(reader, RecordName.VE, type);
                link.pointer.Orientation = ptr.HasFlag(FeaturePtr.IsReversed) ? Orientation.Reverse : Orientation.Forward;
                link.pointer.MaskIndicator = ptr.HasFlag(FeaturePtr.IsNotMasked)
                    ? MaskIndicator.NotMasked
                    : MaskIndicator.Masked;
                record.SpatialLinks.Add(link);
            }
        }

        /// <summary>
        /// Same layout and handling as ReadLineFeature: each boundary pointer becomes an edge or
        /// arc link.
        /// </summary>
        private void ReadAreaFeature(BinaryReader reader, FeatureRecord record)
        {
            for (var i = 0; i < record.SpatialControl.Count; i++)
            {
                var ptr = (FeaturePtr) reader.ReadByte();
                var type = ptr.HasFlag(FeaturePtr.IsArcCurvePointer) ? EntityId.Arc : EntityId.Edge;
                var link = ReadLink(reader, RecordName.VE, type);
                link.pointer.Orientation = ptr.HasFlag(FeaturePtr.IsReversed) ? Orientation.Reverse : Orientation.Forward;
                link.pointer.MaskIndicator = ptr.HasFlag(FeaturePtr.IsNotMasked)
                    ? MaskIndicator.NotMasked
                    : MaskIndicator.Masked;
                record.SpatialLinks.Add(link);
            }
        }

        /// <summary>
        /// Reads a single link tagged as a 3D entity.
        /// </summary>
        private void Read3DFeature(BinaryReader reader, FeatureRecord record)
        {
            var link = ReadLink(reader, RecordName.VC, EntityId.ThreeD);
            record.SpatialLinks.Add(link);
        }

        private void ReadAttributes(BinaryReader reader, System.Collections.Generic.Dictionary<int, IHOAttrValue> attributes)
        {
            // The count is a single byte, so at most 255 attributes are read, and this check only
            // catches zero.
            var attCount = reader.ReadByte();
            if (attCount <= 0)
                return;

            for (var i = 0; i < attCount; i++)
            {
                var att = (IHOAttribute) reader.ReadUInt16();
                IHOAttrValue attr;
                // A zero 16-bit word marks the attribute for deletion, and no value follows it.
                // Otherwise the attribute reader consumes the value.
                if (reader.ReadUInt16() == 0)
                {
                    attr = new IHOAttrValue(att, IHOObject.cToDelete);
                }
                else
                {
                    attr = attributeReader.ReadAttribute(att, reader);
                }

                // A repeated attribute code within one record makes Dictionary.Add throw, which
                // ends the decode.
                attributes.Add((int) att, attr);
            }
        }

        private IHOPoint2 ReadCoordinate2D(BinaryReader reader)
        {
            // ACU mode takes coordinates as stored; otherwise the 16-bit values are scaled by the
            // converter passed to the constructor.
            if (acuForXY)
            {
                var x = reader.ReadInt32();
                var y = reader.ReadInt32();
                return new IHOPoint2(x, y);
            }
            else
            {
                var xDscu = reader.ReadInt16();
                var yDscu = reader.ReadInt16();

                var (x, y) = unitConverter.DscuToACU(xDscu, yDscu);
                return new IHOPoint2(x, y);
            }
        }

        private IHOPoint3 ReadCoordinate3D(BinaryReader reader)
        {
            var xy = ReadCoordinate2D(reader);
            // The decoded z value is cast to int.
            var z = (int) zDecoder.Read(reader);
            return new IHOPoint3(xy.x, xy.y, z);
        }

        private VectorPointer ReadPointer(BinaryReader reader)
        {
            // Flag byte: EndNode selects the Last topology indicator, and IsolatedNode selects VI
            // over VC. Only the ID number is kept in the pointer.
            var control = (EdgeUpdate) reader.ReadByte();
            var topoInd = control.HasFlag(EdgeUpdate.EndNode) ? TopologyIndicator.Last : TopologyIndicator.First;
            var name = control.HasFlag(EdgeUpdate.IsolatedNode) ? RecordName.VI : RecordName.VC;
            var id = ReadVectorId(reader, name, EntityId.Node);

            return new VectorPointer
            {
                Name = id.RecordIdentificationNumber,
                TopologyIndicator = topoInd
            };
        }

        private VectorRecordID ReadVectorId(BinaryReader reader, RecordName implicitName = RecordName.VC,
            EntityId entityId = EntityId.Unknown)
        {
            // S-57 mode reads the name from the stream and ignores implicitName and entityId.
            // Implicit mode uses both and marks the ID as an insert.
            if (s57RecordIDs)
            {
                var name = reader.ReadByte();
                var id = reader.ReadUInt32();
                return new VectorRecordID((RecordName) name, id, 0, 0);
            }

            var idr = reader.ReadUInt32();
            return new VectorRecordID(implicitName, idr, 0, 0, UpdateInstruction.Insert, (byte) entityId);
        }

        private SpatialLinkage ReadLink(BinaryReader reader, RecordName recordName, EntityId entityId)
        {
            var rid = ReadVectorId(reader, recordName, entityId);
            // Defaults to Forward, Geographic and NotMasked; the line and area readers overwrite
            // orientation and mask afterwards.
            var ptr = new SpatialPointer(rid.RecordIdentifier, Orientation.Forward, UsageIndicator.Geographic, MaskIndicator.NotMasked);

            // A placeholder node with UID 0 that holds only the target identifier.
            var node = new NodeRecord(0) {RecordDetails = {RecordIdentifier = ptr.Name}};

            return new SpatialLinkage(node, ptr);
        }

        /// <summary>
        /// Calls to this method are compiled away unless DEBUG is defined, and its body is empty.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void dump(string s)
        {
        }
    }
}
