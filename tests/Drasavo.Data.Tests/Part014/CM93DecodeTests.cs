/*
 * Builds small CM93 inputs byte by byte with little-endian BinaryWriter calls (a data dictionary,
 * a cell, a catalogue, a product INI and an area file) and checks what each decoder recovers from
 * them. Every DataSetDecoder here is built from the AttributeInfo that DecodeDictionary gets out
 * of MakeDictionary, which names HEIGHT as U16. MakeCell relies on WriteCellStart: it leaves a
 * zero header length at offset 0, returns the real length, and the caller patches it in after
 * writing the records. Dictionary paragraphs store absolute end offsets, so each one is computed
 * from the stream position at the moment it is written.
 */
using System.IO;
using System.Linq;
using System.Text;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoders;
using Quamero.Data.CM93.Decoding;
using Quamero.Data.CM93.Import;
using Quamero.Data.CM93.Dictionary;
using Quamero.Data.CM93.Records;
using Quamero.Data.IHO;
using Xunit;

namespace Drasavo.Data.Tests.Part014
{
    public class CM93DecodeTests
    {
        const ushort Landmark = 74; // LNDMRK

        // --- test data: a dictionary naming HEIGHT as U16, and an unencrypted, uncompressed cell

        internal static byte[] MakeDictionary()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((byte)3); w.Write((byte)0); w.Write((ushort)2);
            w.Write(new byte[128]); w.Write(new byte[128]);

            // object article LNDMRK with a long-name paragraph
            w.Write((byte)0); w.Write(Landmark); w.Write(Fixed("LNDMRK", 6)); w.Write((ushort)1);
            var longName = Encoding.ASCII.GetBytes("Landmark\0");
            // The ushort is the absolute offset just past this paragraph: the current position,
            // plus 2 for itself, plus 1 for the type byte, plus the name. With "Landmark\0" at 9
            // bytes, that is the position plus 12.
            w.Write((ushort)(ms.Position + 3 + longName.Length)); w.Write((byte)ParagraphType.ObjectClassOrAttributeLongName); w.Write(longName);

            // attribute article HEIGHT of type U16 (0x23)
            w.Write((byte)1); w.Write((ushort)IHOAttribute.HEIGHT); w.Write(Fixed("HEIGHT", 6)); w.Write((ushort)1);
            // Here the offset is the position plus 5: 2 for the offset itself, 1 for the type byte
            // and 2 for the ushort type code.
            w.Write((ushort)(ms.Position + 5)); w.Write((byte)ParagraphType.AttributeType); w.Write((ushort)0x23);
            return ms.ToArray();
        }

        // The cell header and the geographic reference, up to the first record; the caller writes the
        // returned header length at the start once its records are written.
        internal static ushort WriteCellStart(BinaryWriter w, byte[] counts, byte[] featureKinds, string name)
        {
            w.Write((ushort)0);                                    // header length, set below
            w.Write((byte)3); w.Write((byte)0); w.Write(0u);       // version, sub-version, stamp
            w.Write(new byte[7]);                                  // all pointer sizes one byte
            w.Write((byte)0);                                      // codes, not a lookup table
            w.Write(new byte[13 * 4]);                             // byte counts and name bytes (no names)
            w.Write(counts);                                       // nodes, edges, bases and features
            w.Write(0u); w.Write(0u);
            w.Write(featureKinds);                                 // features by kind
            w.Write(new byte[11 * 4]);
            w.Write((byte)1); w.Write((byte)4); w.Write(Fixed(name, 12));
            w.Write((ushort)1); w.Write((ushort)0); w.Write(20240115); w.Write(20240110);
            w.Write(Fixed("03.1", 4)); w.Write((byte)1); w.Write(Fixed("2.0", 4)); w.Write((byte)1);
            w.Write((byte)0); w.Write((ushort)540); w.Write((ushort)540); w.Write(new byte[20]);
            w.Write((byte)1); w.Write((byte)1); w.Write((byte)1); w.Write((byte)0);
            w.Write((byte)0); w.Write((sbyte)0); w.Write((byte)1); w.Write(new byte[8]); w.Write(0);
            w.Write((ushort)0); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
            w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); w.Write(0); w.Write(0); w.Write(0);
            w.Write((ushort)0); w.Write(new byte[8]); w.Write(new byte[8]);
            w.Write(Encoding.ASCII.GetBytes("Test cell\0"));
            // The header length is the position just after the description's terminating zero. It
            // is returned rather than written, because offset 0 can only be patched once the
            // caller's records follow.
            var headerLength = (ushort)w.BaseStream.Position;

            // geographic reference
            w.Write((ushort)0); w.Write((ushort)2); w.Write((ushort)2); w.Write(0); w.Write(0);
            w.Write((byte)3); w.Write((byte)3); w.Write(22000u); w.Write((byte)1); w.Write((byte)1); w.Write((byte)1);
            w.Write(10000000u); w.Write((ushort)10);
            w.Write(0); w.Write(0); w.Write(1u); w.Write(1u); w.Write(1u); w.Write(1u);
            w.Write(500000000); w.Write(0); w.Write(510000000); w.Write(10000000); w.Write((byte)1);
            w.Write((byte)0);
            // The returned value covers the header only; the geographic reference just written is
            // not counted in it.
            return headerLength;
        }

        internal static byte[] MakeCell(int x, int y, ushort height)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // Counts and kinds are seven and six raw bytes, placed where WriteCellStart expects
            // them.
            var headerLength = WriteCellStart(w, new byte[] { 0, 1, 0, 0, 0, 1, 1 }, new byte[] { 1, 0, 0, 0, 0, 0 }, "TEST0001");   // one node, one base, one point feature

            w.Write((byte)0); w.Write(x); w.Write(y);                              // isolated node in ACU
            // The attribute count of 1 is followed by the HEIGHT code and a ushort value;
            // CellDecodesToFeatureOnItsNode expects it back as the string "123".
            w.Write(Landmark); w.Write((byte)1); w.Write((ushort)IHOAttribute.HEIGHT); w.Write(height);
            // The final 0 is the node index; CellNamingAMissingNodeIsRejected overwrites this last
            // byte with 7.
            w.Write((byte)0); w.Write((byte)(1 << 1)); w.Write((byte)0);          // point feature on node 0

            // The writer rewinds and overwrites the ushort placeholder at offset 0. ToArray still
            // returns the whole buffer, whatever the current position.
            ms.Position = 0;
            w.Write(headerLength);
            return ms.ToArray();
        }

        /// <summary>
        /// Pads with zeros to a fixed width. A string longer than length makes CopyTo throw
        /// ArgumentException.
        /// </summary>
        static byte[] Fixed(string s, int length)
        {
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(s).CopyTo(bytes, 0);
            return bytes;
        }

        /// <summary>
        /// The decode success is asserted here, so a broken dictionary fails the calling test at
        /// this point rather than later, inside cell decoding.
        /// </summary>
        internal static AttributeInfo DecodeDictionary()
        {
            var decoder = new DataDictionaryDecoder();
            Assert.True(decoder.Decode(new MemoryStream(MakeDictionary())));
            return decoder.AttributeInfo;
        }

        // --- decode

        [Fact]
        public void DictionaryNamesArticlesAndAttributeTypes()
        {
            var decoder = new DataDictionaryDecoder();

            Assert.True(decoder.Decode(new MemoryStream(MakeDictionary())));

            Assert.Equal("LNDMRK", decoder.Dictionary.ObjectArticles[Landmark].Acronym);
            Assert.Equal("HEIGHT", decoder.Dictionary.AttributeArticles[(ushort)IHOAttribute.HEIGHT].Acronym);
            // MetaType reports the U16 attribute type as AttributeInfo.Numeric.
            Assert.Equal(AttributeInfo.Numeric, decoder.AttributeInfo.MetaType(IHOAttribute.HEIGHT));
        }

        [Fact]
        public void DictionaryParagraphOfAnUnknownTypeIsSkippedByItsLength()
        {
            var dictionary = MakeDictionary();
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // 260 bytes is the dictionary header (1 + 1 + 2 + 128 + 128), so only the header is
            // kept and both articles are rewritten below.
            w.Write(dictionary, 0, 260);
            // LNDMRK with a paragraph of type 10, which the decoder has no case for, before its long name
            w.Write((byte)0); w.Write(Landmark); w.Write(Fixed("LNDMRK", 6)); w.Write((ushort)2);
            // The unknown paragraph is 2 + 1 + 4 bytes long. The decoder can reach the long name
            // that follows only by jumping to this stored end offset.
            w.Write((ushort)(ms.Position + 3 + 4)); w.Write((byte)10); w.Write(new byte[] { 1, 2, 3, 4 });
            var longName = Encoding.ASCII.GetBytes("Landmark\0");
            w.Write((ushort)(ms.Position + 3 + longName.Length)); w.Write((byte)ParagraphType.ObjectClassOrAttributeLongName); w.Write(longName);
            // HEIGHT as in MakeDictionary, moved by the extra paragraph
            w.Write((byte)1); w.Write((ushort)IHOAttribute.HEIGHT); w.Write(Fixed("HEIGHT", 6)); w.Write((ushort)1);
            // Because the offset is computed from ms.Position, it stays correct after the HEIGHT
            // article is shifted by 7 bytes.
            w.Write((ushort)(ms.Position + 5)); w.Write((byte)ParagraphType.AttributeType); w.Write((ushort)0x23);
            var decoder = new DataDictionaryDecoder();

            Assert.True(decoder.Decode(new MemoryStream(ms.ToArray())));

            Assert.Equal("HEIGHT", decoder.Dictionary.AttributeArticles[(ushort)IHOAttribute.HEIGHT].Acronym);
            Assert.Equal(AttributeInfo.Numeric, decoder.AttributeInfo.MetaType(IHOAttribute.HEIGHT));
        }

        [Fact]
        public void CellDecodesToFeatureOnItsNode()
        {
            var cell = new MemoryStream(MakeCell(5050000, 1230000, 123));
            Assert.True(DataSetDecoder.IsDataSet(cell));
            var decoder = new DataSetDecoder(DecodeDictionary());

            // On failure, the assertion message lists the decoder's collected errors.
            Assert.True(decoder.Decode(cell), string.Join("; ", decoder.DecodeErrors));

            var node = Assert.IsType<NodeRecord>(Assert.Single(decoder.DataSet.Vectors));
            Assert.Equal(5050000, node.Point.x);
            Assert.Equal(1230000, node.Point.y);
            var feature = Assert.Single(decoder.DataSet.Features);
            Assert.Equal(Landmark, feature.RecordId.ObjectLabel);
            Assert.Equal("123", Assert.Single(feature.Attributes).Value);
            // The feature's single spatial pointer names the node's record identifier, which ties
            // the point feature to node 0.
            Assert.Equal(node.RecordId.RecordIdentifier, Assert.Single(feature.SpatialPointers).Name);
            // The data set name comes from the 12-byte name field that WriteCellStart wrote.
            Assert.Equal("TEST0001", decoder.DataSet.DataSetGeneralInformationRecord.DataSetIdentification.DataSetName);
        }

        [Fact]
        public void DecodedCellBuildsChartModel()
        {
            var decoder = new DataSetDecoder(DecodeDictionary());
            Assert.True(decoder.Decode(new MemoryStream(MakeCell(5050000, 1230000, 123))));
            var model = new Drasavo.Data.IHO.IHOENCDataModel();

            model.CreateModel(decoder.DataSet);

            var feature = Assert.Single(model.Features);
            // CreateModel maps object label 74 to GeoObjectLabel.LNDMRK and gives the feature a
            // point primitive with one spatial.
            Assert.Equal(GeoObjectLabel.LNDMRK, feature.GeoObjectLabel);
            Assert.Equal(GeometricPrimitive.Point, feature.GeometricPrimitive);
            Assert.Single(feature.Spatials);
        }

        [Fact]
        public void CellCutFromTheBlobDecodes()
        {
            var cell = MakeCell(1, 2, 3);
            // 100 padding bytes before the cell and 50 after check that GetSection cuts exactly
            // the cell's range.
            var blob = new byte[100 + cell.Length + 50];
            cell.CopyTo(blob, 100);

            using (var extractor = new BlobExtractor(new MemoryStream(blob)))
            {
                var section = extractor.GetSection(100, cell.Length);

                Assert.True(new DataSetDecoder(DecodeDictionary()).Decode(section));
            }
        }

        [Fact]
        public void ProductFileGivesBaseAndSupplementaries()
        {
            // The [ID] section describes the base. [ProductID 5] becomes supplementary 5; it has
            // no BaseName of its own but reports the base's name and IsCM93 false. Version 3.1 is
            // split into version 3 and subversion 1.
            var ini = "[ID]\nBaseName=CM93ES\nIssueNumber=12\nVersion=3.1\n[ProductID 5]\nIssueNumber=2\nVersion=1.0\nDataFormat=X\n";
            var decoder = new ProductDecoder();

            Assert.True(decoder.Decode(new MemoryStream(Encoding.ASCII.GetBytes(ini))));

            var product = decoder.Product;
            Assert.Equal(("CM93ES", 1, 12, 3, 1, true), (product.Base.ExchangeSetName, product.Base.ProductSpecification,
                product.Base.IssueNumber, product.Base.Version, product.Base.SubVersion, product.Base.IsCM93));
            var supplementary = product.Supplementaries[5];
            Assert.Equal("CM93ES", supplementary.ExchangeSetName);
            Assert.False(supplementary.IsCM93);
        }

        // A catalogue listing one band-4 cell TEST0001.C00 at the given blob section.
        internal static byte[] MakeCatalogue(uint blobAddress, uint blobLength)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Fixed("CM93ES", 24)); w.Write((ushort)2024); w.Write((byte)1); w.Write((byte)15);
            w.Write(0u); w.Write((ushort)0);
            // The position of the total-length field is recorded, a zero is written there, and the
            // field is patched once the whole catalogue has been written.
            var lengthAt = ms.Position; w.Write(0u);
            w.Write(new byte[14]); w.Write(1u); w.Write(new byte[] { 1, 1, 1, 1, 1 });
            w.Write(1u); w.Write(0u); w.Write(0u); w.Write(0u); w.Write((byte)1);
            // The entry-type byte is followed by 12, which is the length of the twelve-byte file
            // name.
            w.Write((byte)EntryType.DataSet); w.Write((byte)12); w.Write(Fixed("TEST0001.C00", 12)); w.Write(Fixed("V01", 6));
            w.Write(9u); w.Write(blobAddress); w.Write(blobLength);
            // The band byte 4 and scale 22000 come back as IntendedUsage and CompilationScale. The
            // bounds are degrees times 10,000,000: 500000000 and -10000000 read back as 50.0 and
            // -1.0.
            w.Write((byte)4); w.Write(22000u); w.Write(500000000); w.Write(-10000000); w.Write(510000000); w.Write(10000000);
            w.Write(0u); w.Write((short)3); w.Write((ushort)2);
            w.Write((ushort)2024); w.Write((byte)1); w.Write((byte)10); w.Write((ushort)2024); w.Write((byte)1); w.Write((byte)5);
            w.Write((byte)0); w.Write((ushort)540); w.Write((ushort)540); w.Write(new byte[20]);
            var length = (uint)ms.Position;
            // The length written is the full catalogue size, because the position is taken after
            // the last field.
            ms.Position = lengthAt; w.Write(length);
            return ms.ToArray();
        }

        [Fact]
        public void CatalogueListsCellWithBlobSectionAndBounds()
        {
            var decoder = new CatalogueDecoder();

            Assert.True(decoder.Decode(new MemoryStream(MakeCatalogue(4096u, 512u))), string.Join("; ", decoder.DecodeErrors));

            var entry = Assert.Single(decoder.Catalogue.Base.Entries);
            Assert.Equal(("TEST0001.C00", 4096u, 512u, 4, 22000u), (entry.FileName, entry.BlobAddress, entry.BlobFileLength, entry.IntendedUsage.Value, entry.CompilationScale.Value));
            Assert.Equal((50.0, -1.0, 51.0, 1.0), (entry.Slat.Value, entry.Wlon.Value, entry.Nlat.Value, entry.Elon.Value));
        }

        [Fact]
        public void CellNamingAMissingNodeIsRejected()
        {
            var bytes = MakeCell(0, 0, 1);
            bytes[^1] = 7; // the point feature's node pointer

            // A pointer to a node that does not exist makes Decode throw InvalidDataException
            // rather than return false.
            Assert.Throws<InvalidDataException>(() => new DataSetDecoder(DecodeDictionary()).Decode(new MemoryStream(bytes)));
        }

        [Fact]
        public void FileThatIsNotACellIsNotADataSet()
        {
            Assert.False(DataSetDecoder.IsDataSet(new MemoryStream(MakeDictionary())));
        }

        [Fact]
        public void AreaKeepsEachOfItsPolygons()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0u); w.Write((byte)AreaType.Z); w.Write(7u); w.Write((byte)4); w.Write(Fixed("Zone", 4));
            // The count 2 is followed by two polygons, each with a purpose word, a point count of
            // 3 and three coordinate pairs.
            w.Write((ushort)2);                                                     // an overview and a general polygon
            foreach (ushort purpose in new ushort[] { 0x04, 0x08 })
            {
                w.Write(purpose); w.Write((ushort)3);
                w.Write(0); w.Write(0); w.Write(10000000); w.Write(0); w.Write(0); w.Write(10000000);
            }
            var decoder = new AreaDecoder();

            Assert.True(decoder.Decode(new MemoryStream(ms.ToArray())), string.Join("; ", decoder.DecodeErrors));

            var area = Assert.Single(decoder.Areas.Areas);
            // Purpose 0x04 reads back with ForOverview true and 0x08 with false, and both polygons
            // are kept in their written order.
            Assert.Equal(new[] { true, false }, area.Polygons.Select(p => p.ForOverview));
        }
    }
}
