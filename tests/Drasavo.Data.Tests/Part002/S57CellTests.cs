/*
 * Tests S-57 encoding, decoding and catalogue handling. EncodeCell builds a one-feature data set
 * with BaseCellEncoder, and the decoder tests check that names, scale, coordinates, pointers and
 * attribute text come back unchanged at both lexical levels. Other tests check the ISO 8211
 * validity test, the feature attributes the model lists for fog signals, and a CATALOG.031 round
 * trip through S57CatalogWriter and S57CatalogReader.
 */
using System.IO;
using System.Linq;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class S57CellTests
    {
        // A one-feature cell: a buoy (OBJL 17) on an isolated node, plus a sounding node.
        static byte[] EncodeCell(LexicalLevel attfLevel = LexicalLevel.ASCII)
        {
            var dataSet = new S57ENCDataSet();
            dataSet.DataSetGeneralInformationRecord = new S57DataSetGeneralInformationRecord(1);
            var id = dataSet.DataSetGeneralInformationRecord.DataSetIdentification;
            id.DataSetName = "GB5X01NE.000";
            id.EditionNumber = "3";
            id.UpdateNumber = "0";
            id.IssueDate = "20240102";
            id.ProducingAgency = 540;
            // The ATTF lexical level decides how attribute text is encoded; the UCS2 test changes
            // only this.
            dataSet.DataSetGeneralInformationRecord.DataSetStructureInformation.LexicalLevelATTF = attfLevel;
            dataSet.DataSetGeographicReferenceRecord = new S57DataSetGeographicReferenceRecord(new S57DataSetParameterField(2) { CompilationScale = 22000 });

            var node = new S57VectorRecord(RecordName.VectorIsolatedNode, 7);
            // Stored as integers scaled by the factor of 10000000 checked in the decoding test.
            node.AddCoordinates2D(new S57CoordinateField2D(new[] { new GPoint(-12345678, 501234567) }));
            dataSet.AddVector(node);
            var sounding = new S57VectorRecord(RecordName.VectorIsolatedNode, 8);
            // The third value, 125, is the sounding depth that comes back as z.
            sounding.AddCoordinates3D(new S57CoordinateField3D(new[] { new GPoint3(-12300000, 501200000, 125) }));
            dataSet.AddVector(sounding);

            var feature = new S57FeatureRecord(new S57FeatureRecordIdentifierField(9, GeometricPrimitive.Point, 2, 17));
            feature.ObjectIdentifierField = new S57FeatureRecordObjectIdentifierField(540, 1001, 1);
            // The name holds a non-ASCII letter, and the decoder must return it unchanged at
            // either lexical level.
            feature.AddAttributes(new[] { new IHOAttrValue(116, "Buoy Ä1"), new IHOAttrValue(75, "4") });
            feature.AddSpatialPointers(new[] { new SpatialPointer(node.RecordId.RecordIdentifier) });
            dataSet.AddFeature(feature);

            using (var stream = new MemoryStream())
            {
                // The writer is not flushed separately; ToArray takes what has reached the
                // MemoryStream.
                new BaseCellEncoder(dataSet).Encode(new BinaryWriter(stream));
                return stream.ToArray();
            }
        }

        [Fact]
        public void DecodesACellWrittenByTheBaseCellEncoder()
        {
            var stream = new MemoryStream(EncodeCell());
            // IsValid must leave the stream at position 0, as the next assert checks, so Decode
            // can then read from the start.
            Assert.True(S57Decoder.IsValid(stream));
            Assert.Equal(0, stream.Position);

            var dataSet = new S57Decoder().Decode(stream);

            Assert.Equal("GB5X01NE.000", dataSet.Identifier.DataSetName);
            Assert.Equal("3", dataSet.Identifier.EditionNumber);
            Assert.Equal(540, dataSet.Identifier.ProducingAgency);
            Assert.Equal(22000, dataSet.CompilationScale);
            Assert.Equal(10000000, dataSet.CoordinateMultiplicationFactor);
            Assert.Equal(2, dataSet.VectorRecords.Count());
            // Vectors come back in the order they were added, so First is node 7 and Last is the
            // sounding.
            var node = dataSet.VectorRecords.First();
            Assert.Equal(new GPoint(-12345678, 501234567), node.Coordinates2D.Single());
            Assert.Equal(125, dataSet.VectorRecords.Last().Coordinates3D.Single().z);
            var feature = dataSet.FeatureRecords.Single();
            Assert.Equal(17, feature.RecordId.ObjectLabel);
            Assert.Equal(1001u, feature.ObjectId.FeatureIdentificationNumber);
            // The feature's pointer still names the node's record identifier after decoding.
            Assert.Equal(node.RecordId.RecordIdentifier, feature.SpatialPointers.Single().Name);
            Assert.Equal("Buoy Ä1", feature.Attributes.Single(a => a.Label == 116).Value);
        }

        [Fact]
        public void KeepsUnicodeAttributeTextAtLexicalLevel2()
        {
            var dataSet = new S57Decoder().Decode(new MemoryStream(EncodeCell(LexicalLevel.UCS2)));
            // Label 75 holds the short value "4"; both attributes must survive the UCS2 encoding.
            Assert.Equal("4", dataSet.FeatureRecords.Single().Attributes.Single(a => a.Label == 75).Value);
            Assert.Equal("Buoy Ä1", dataSet.FeatureRecords.Single().Attributes.Single(a => a.Label == 116).Value);
        }

        [Fact]
        public void FogSignalOffersTheCategoryOfFogSignal()
        {
            var keys = Drasavo.Data.IHO.FeatureAttributes.RetrieveAttributesForFeatureType(GeoObjectLabel.FogSignal);
            Assert.Contains(IHOAttribute.CATFOG, keys);
            Assert.DoesNotContain(IHOAttribute.categoryOfFishingFacility, keys);
        }

        [Fact]
        public void RejectsDataThatIsNotISO8211()
        {
            // A header that is not ISO 8211 is rejected, and so are 40 zero bytes.
            Assert.False(S57Decoder.IsValid(new MemoryStream(new byte[] { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3 })));
            Assert.False(S57Decoder.IsValid(new MemoryStream(new byte[40])));
        }

        [Fact]
        public void CatalogueRoundTripsThroughWriterAndReader()
        {
            var records = new[]
            {
                new CatalogRecord() { FilePath = "GB\\GB5X01NE\\3\\0\\GB5X01NE.000", Slat = 50.1, Wlon = -1.5, Nlat = 50.3, Elon = -1.2, CRC = "0A1B2C3D", Comment = "EDTN=3,UPDN=0" },
                new CatalogRecord() { FilePath = "GB\\GB5X01NE\\3\\1\\GB5X01NE.001" },
                new CatalogRecord() { FilePath = "README.TXT", Implementation = "TXT" }
            };
            var stream = new MemoryStream();
            new S57CatalogWriter().WriteCatalogFile(stream, records);
            // The writer leaves the stream at its end, so it must be rewound before reading.
            stream.Position = 0;

            var reader = new S57CatalogReader();
            reader.ReadCatalog(stream);

            // Dictionary keeps all three entries, the text file included, while BaseCellDictionary
            // holds only the .000 cell.
            Assert.Equal(3, reader.Dictionary.Count);
            var baseCell = reader.BaseCellDictionary.Values.Single();
            Assert.Equal("GB5X01NE", baseCell.CellName);
            Assert.Equal(-1.5, baseCell.Wlon);
            Assert.Equal("0A1B2C3D", baseCell.CRC);
            Assert.Equal("EDTN=3,UPDN=0", baseCell.Comment);
            // The record has no comment, so the update number 1 must come from the .001 in its
            // path.
            Assert.Equal(1, reader.Dictionary["GB\\GB5X01NE\\3\\1\\GB5X01NE.001"].UpdateNumber);
            // A non-cell entry gets an empty cell name, not null.
            Assert.Equal(string.Empty, reader.Dictionary["README.TXT"].CellName);
        }
    }
}
