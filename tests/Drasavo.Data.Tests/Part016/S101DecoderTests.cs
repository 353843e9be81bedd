/*
 * Builds S-101 cells as ISO 8211 records and checks what S101Decoder reads back from them. The
 * helpers build one field each, so EncodeCell can compose records from small callbacks and write
 * them after a DDR. Optional flags add a depth area surface, a composite-curve coastline, or a
 * delete record for the buoy. The tests cover identification, codes, CRS, point, curve and feature
 * decoding. They also cover ApplyUpdate refusing duplicate inserts and deleting by identifier, and
 * the empty result for a missing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Drasavo.Data.S57;
using Quamero.Data.S101;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// Encodes a small S-101 cell with the ISO 8211 record writer and decodes it with S101Decoder.
    /// </summary>
    public class S101DecoderTests
    {
        // --- field builders
        static FieldArea Field(string tag, Action<FieldAreaEncoder> add)
        {
            // The callback fills the encoder, and ToField wraps its bytes under the tag before the
            // using block disposes the encoder.
            using (var e = new FieldAreaEncoder())
            {
                add(e);
                return e.ToField(tag);
            }
        }

        /// <summary>
        /// Text is a variable-length subfield, closed by the unit terminator so the decoder can
        /// find where it ends.
        /// </summary>
        static void Text(FieldAreaEncoder e, string s)
        {
            e.AddBytes(Encoding.UTF8.GetBytes(s));
            e.AddB11(FieldArea.UnitTerminator);
        }

        /// <summary>
        /// A record reference is the record name as one byte, followed by the numeric record id.
        /// </summary>
        static void Id(FieldAreaEncoder e, RecordName name, uint rcid)
        {
            e.AddB11((byte)name);
            e.AddB14(rcid);
        }

        /// <summary>
        /// Every record starts with a "0001" field holding 1, ahead of the caller's fields.
        /// </summary>
        static IEC8211LogicalRecord Record(params FieldArea[] fields)
        {
            var r = new IEC8211LogicalRecord();
            r.FieldAreas.Add(Field("0001", e => e.AddB12(1)));
            r.FieldAreas.AddRange(fields);
            return r;
        }

        // With depthArea, a DepthArea feature on a surface whose exterior ring is one loxodromic curve.
        // With coastline, a Coastline feature on a composite curve of two curves of 3 points each.
        public static byte[] EncodeCell(bool secondBuoy = false, bool depthArea = false, bool coastline = false)
        {
            // The general information record comes first, then the coordinate reference system,
            // the point, the curve and the buoy feature. Optional records are appended after
            // these.
            var records = new List<IEC8211LogicalRecord>();
            records.Add(Record(
                Field("DSID", e =>
                {
                    Id(e, RecordName.DataSetIdentification, 1);
                    // The last of these strings is the one the test reads back as DatasetTitle.
                    foreach (var s in new[] { "S-100 Part 10a", "1.1", "INT.IHO.S-101.1.0", "1.0", "1", "101TEST0001.000", "Test cell" })
                    {
                        Text(e, s);
                    }
                    // The reference date goes in as 8 fixed bytes with no terminator and is read
                    // back as "20260101".
                    e.AddBytes(Encoding.ASCII.GetBytes("20260101"));
                    Text(e, "EN"); Text(e, ""); Text(e, "1");
                    e.AddB11(14);
                }),
                Field("DSSI", e =>
                {
                    for (int i = 0; i < 3; i++) e.AddBytes(BitConverter.GetBytes(0.0));
                    // The first of these values is read back as CoordinateMultiplicationFactorX.
                    e.AddB14(10000000); e.AddB14(10000000); e.AddB14(100);
                    for (int i = 0; i < 7; i++) e.AddB14(1);
                }),
                Field("ATCS", e => { Text(e, "buoyShape"); e.AddB12(1); Text(e, "colour"); e.AddB12(2); }),
                Field("FTCS", e => { Text(e, "BuoyLateral"); e.AddB12(7); Text(e, "DepthArea"); e.AddB12(8); Text(e, "Coastline"); e.AddB12(9); })));
            // The CRS record has a single CSAX field, which the test expects as exactly one axis
            // field.
            records.Add(Record(
                Field("CSID", e => { Id(e, RecordName.CoordinateSystemReferenceIdentifier, 1); e.AddB11(1); }),
                Field("CRSH", e => { e.AddB11(1); e.AddB11(1); e.AddB11(1); Text(e, "WGS84"); Text(e, "4326"); e.AddB11(2); Text(e, ""); }),
                Field("CSAX", e => { e.AddB11(12); e.AddB11(4); })));
            // Point 1 is written as 505000000 then -12500000, and is read back with the first
            // value as Point.y and the second as Point.x.
            records.Add(Record(
                Field("PRID", e => { Id(e, RecordName.Point, 1); e.AddB12(1); e.AddB11(1); }),
                Field("C2IT", e => { e.AddB24(505000000); e.AddB24(-12500000); })));
            // Curve 2 points at point 1 twice, with values 1 and 2 that are read as Begining and
            // End. Its two coordinate pairs follow the same y-then-x order, so the second pair's x
            // is 20000000.
            records.Add(Record(
                Field("CRID", e => { Id(e, RecordName.Curve, 2); e.AddB12(1); e.AddB11(1); }),
                Field("PTAS", e => { Id(e, RecordName.Point, 1); e.AddB11(1); Id(e, RecordName.Point, 1); e.AddB11(2); }),
                Field("SEGH", e => e.AddB11((byte)Interpolation.Loxodromic)),
                Field("C2IL", e => { e.AddB24(500000000); e.AddB24(10000000); e.AddB24(510000000); e.AddB24(20000000); })));
            // Feature 3 has type code 7, object id 42, two attributes with the texts "2" and
            // "3,1", and a spatial link to point 1.
            records.Add(Record(
                Field("FRID", e => { Id(e, RecordName.Feature, 3); e.AddB12(7); e.AddB12(1); e.AddB11(1); }),
                Field("FOID", e => { e.AddB12(550); e.AddB14(42); e.AddB12(0); }),
                Field("ATTR", e =>
                {
                    e.AddB12(1); e.AddB12(1); e.AddB12(0); e.AddB11(1); Text(e, "2");
                    e.AddB12(2); e.AddB12(1); e.AddB12(0); e.AddB11(1); Text(e, "3,1");
                }),
                Field("SPAS", e => { Id(e, RecordName.Point, 1); e.AddB11(1); e.AddB14(0); e.AddB14(0); e.AddB11(1); })));
            // The depth area's curve 4 has four points, and the first equals the last, which
            // closes the ring that surface 5 uses as its exterior. Feature 6 has type code 8.
            if (depthArea)
            {
                records.Add(Record(
                    Field("CRID", e => { Id(e, RecordName.Curve, 4); e.AddB12(1); e.AddB11(1); }),
                    Field("SEGH", e => e.AddB11((byte)Interpolation.Loxodromic)),
                    Field("C2IL", e => { foreach (var c in new[] { 500000000, -13000000, 510000000, -13000000, 510000000, -12000000, 500000000, -13000000 }) e.AddB24(c); })));
                records.Add(Record(
                    Field("SRID", e => { Id(e, RecordName.Surface, 5); e.AddB12(1); e.AddB11(1); }),
                    Field("RIAS", e => { Id(e, RecordName.Curve, 4); e.AddB11((byte)Orientation.Forward); e.AddB11((byte)UsageIndicator.Exterior); e.AddB11(1); })));
                records.Add(Record(
                    Field("FRID", e => { Id(e, RecordName.Feature, 6); e.AddB12(8); e.AddB12(1); e.AddB11(1); }),
                    Field("FOID", e => { e.AddB12(550); e.AddB14(43); e.AddB12(0); }),
                    Field("SPAS", e => { Id(e, RecordName.Surface, 5); e.AddB11(1); e.AddB14(0); e.AddB14(0); e.AddB11(1); })));
            }
            // Curves 7 and 8 meet at 502000000, -14500000, and composite curve 9 joins them
            // forward. Feature 10 has type code 9.
            if (coastline)
            {
                records.Add(Record(
                    Field("CRID", e => { Id(e, RecordName.Curve, 7); e.AddB12(1); e.AddB11(1); }),
                    Field("SEGH", e => e.AddB11((byte)Interpolation.Loxodromic)),
                    Field("C2IL", e => { foreach (var c in new[] { 500000000, -14000000, 501000000, -14000000, 502000000, -14500000 }) e.AddB24(c); })));
                records.Add(Record(
                    Field("CRID", e => { Id(e, RecordName.Curve, 8); e.AddB12(1); e.AddB11(1); }),
                    Field("SEGH", e => e.AddB11((byte)Interpolation.Loxodromic)),
                    Field("C2IL", e => { foreach (var c in new[] { 502000000, -14500000, 503000000, -14000000, 504000000, -14000000 }) e.AddB24(c); })));
                records.Add(Record(
                    Field("CCID", e => { Id(e, RecordName.CompositeCurve, 9); e.AddB12(1); e.AddB11(1); }),
                    Field("CUCO", e =>
                    {
                        Id(e, RecordName.Curve, 7); e.AddB11((byte)Orientation.Forward);
                        Id(e, RecordName.Curve, 8); e.AddB11((byte)Orientation.Forward);
                    })));
                records.Add(Record(
                    Field("FRID", e => { Id(e, RecordName.Feature, 10); e.AddB12(9); e.AddB12(1); e.AddB11(1); }),
                    Field("FOID", e => { e.AddB12(550); e.AddB14(44); e.AddB12(0); }),
                    Field("SPAS", e => { Id(e, RecordName.CompositeCurve, 9); e.AddB11(1); e.AddB14(0); e.AddB14(0); e.AddB11(1); })));
            }
            // A record for the same feature id 3 that carries the Delete instruction, for the
            // update test.
            if (secondBuoy)
            {
                records.Add(Record(
                    Field("FRID", e => { Id(e, RecordName.Feature, 3); e.AddB12(7); e.AddB12(2); e.AddB11((byte)RecordUpdateInstruction.Delete); })));
            }

            // The DDR must come before the data records, which are then written in list order.
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                var ddr = new IEC8211LogicalRecord(new DDRLeader());
                ddr.FieldAreas.Add(Field("0000", e => e.AddISO8859String("0000;&   S-101 test")));
                ddr.Encode(w);
                foreach (var r in records)
                {
                    r.Encode(w);
                }
                return ms.ToArray();
            }
        }

        [Fact]
        public void DecodeReadsIdentificationCodesGeometryAndFeatures()
        {
            // With no flags, the cell holds exactly one point, one curve and one feature, which
            // the Single assertions rely on.
            S101ENCDataSet ds = new S101Decoder().Decode(new MemoryStream(EncodeCell()));

            S101DataSetIdentificationField dsid = ds.GeneralInformationRecord.DataSetIdentification;
            Assert.Equal("Test cell", dsid.DatasetTitle);
            Assert.Equal("20260101", dsid.DatasetReferenceDate);
            Assert.Equal((uint)10000000, ds.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorX);
            Assert.Equal("colour", ds.AttributeCodes[2]);
            Assert.Equal("BuoyLateral", ds.FeatureTypeCodes[7]);
            Assert.Equal("WGS84", ds.CoordinateReferenceSystem.Headers[0].CRSName);
            Assert.Single(ds.CoordinateReferenceSystem.Headers[0].AxisFields);

            S101PointRecord point = Assert.Single(ds.PointRecords);
            Assert.Equal(-12500000, point.Point.x);
            Assert.Equal(505000000, point.Point.y);

            S101CurveRecord curve = Assert.Single(ds.CurveRecords);
            Assert.Equal(2, curve.Points.Length);
            Assert.Equal(20000000, curve.Points[1].x);
            Assert.Equal(Interpolation.Loxodromic, curve.SegmentHeader.Interpolation);
            // Begining is spelt as the enum member is spelt.
            Assert.Equal(new[] { TopologyIndicator.Begining, TopologyIndicator.End }, curve.PointAssociations.ConvertAll(p => p.TopologyIndicator));
            Assert.Equal(point.Identifier.RecordIdentifier, curve.PointAssociations[0].RecordIdentifier);

            S101FeatureTypeRecord feature = Assert.Single(ds.FeaturesRecords);
            Assert.Equal(7, feature.Identifier.NumericFeatureTypeCode);
            Assert.Equal(42, feature.ObjectIdentifier.ID);
            Assert.Equal(new[] { "2", "3,1" }, feature.AttributeFields.ConvertAll(a => a.AttributeValue));
            Assert.Equal(point.Identifier.RecordIdentifier, Assert.Single(feature.SpatialAssoicationFields).RecordIdentifier);
            // GetAllRecords keys each record by its field tag and record id.
            Assert.Contains("FRID: 3", ds.GetAllRecords().Keys);
        }

        [Fact]
        public void ApplyUpdateRejectsInsertOfExistingRecordAndDeletesByIdentifier()
        {
            S101ENCDataSet baseCell = new S101Decoder().Decode(new MemoryStream(EncodeCell()));
            // A second decode of the same cell has the same record ids, so applying it as an
            // update is refused.
            S101ENCDataSet again = new S101Decoder().Decode(new MemoryStream(EncodeCell()));
            Assert.False(baseCell.ApplyUpdate(again));

            // The flagged cell holds the base records plus the delete record. Removing the first
            // feature and the geometry records leaves only the delete of feature 3, which then
            // empties the base cell's features.
            S101ENCDataSet delete = new S101Decoder().Decode(new MemoryStream(EncodeCell(secondBuoy: true)));
            delete.FeaturesRecords.RemoveAt(0);
            delete.PointRecords.Clear();
            delete.CurveRecords.Clear();
            Assert.True(baseCell.ApplyUpdate(delete));
            Assert.Empty(baseCell.FeaturesRecords);
        }

        [Fact]
        public void MissingFileGivesEmptyDataSet()
        {
            // A path that does not exist gives an empty data set with no general information
            // record, and does not throw.
            S101ENCDataSet ds = new S101Decoder().LoadFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".000"));
            Assert.Empty(ds.FeaturesRecords);
            Assert.Null(ds.GeneralInformationRecord);
        }
    }
}
