/*
 * Builds a CM93 update file in memory, byte by byte, with one moved node and one deleted depth
 * area. It decodes that update against a base cell from CM93DecodeTests, so the update decoder
 * gets the base data set it changes. The tests check the decoded node and feature records, and
 * that a stream longer than the size stored in the header is rejected.
 */
using System.IO;
using System.Text;
using Quamero.Data.CM93.Decoders;
using Quamero.Data.CM93.Decoding;
using Quamero.Data.IHO;
using Xunit;

namespace Drasavo.Data.Tests.Part014
{
    public class UpdateDecoderTests
    {
        /// <summary>
        /// The same label goes into the feature record and into the assertion on its ObjectLabel.
        /// </summary>
        const ushort DepthArea = 42; // DEPARE, a group 1 feature

        // --- test data: an update with a moved node and a deleted depth area

        static byte[] MakeUpdate()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // The header length is unknown until the whole header is written, so zero is written
            // here and patched at offset 0 afterwards.
            w.Write((ushort)0);                                   // header length, set below
            w.Write(540u); w.Write((byte)3); w.Write((byte)0);    // agency, version, sub-version
            w.Write(2u); w.Write(1u);                             // file stamp, base file stamp
            // This field sits at offset 16: 2 bytes of header length, 4 of agency, 1 of version, 1
            // of sub-version, then 4 and 4 of file stamps. The final patch writes the total stream
            // length there.
            w.Write(0u);                                          // update size, set below
            w.Write(2u);                                          // records
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); // S-57 record ids, ACU coordinates, z one byte
            w.Write((ushort)1); w.Write((ushort)2); w.Write(20240201);
            w.Write(Fixed("03.1", 4)); w.Write((byte)1); w.Write(Fixed("2.0", 4)); w.Write((byte)1); w.Write((byte)0);
            w.Write((ushort)540); w.Write((ushort)540); w.Write(new byte[20]);
            w.Write(Encoding.ASCII.GetBytes("Update\0"));
            // The stream position after the trailing text is the header's size in bytes, because
            // the header starts at offset 0.
            var headerLength = (ushort)ms.Position;

            // node 7 moved: no attributes, new coordinate
            w.Write(0u); w.Write((byte)UpdateRecordType.NodeRecord); w.Write((byte)110); w.Write(7u);
            w.Write((ushort)2); w.Write((byte)UpdateInstruction.Modify);
            // These are the coordinates the test reads back as node.Point.x and node.Point.y.
            w.Write((byte)0); w.Write((byte)UpdateInstruction.Modify); w.Write(5060000); w.Write(1240000);

            // depth area deleted: control byte (area geometry), object label
            w.Write(0u); w.Write((byte)UpdateRecordType.FeatureRecord); w.Write((byte)100); w.Write(9u);
            w.Write((ushort)2); w.Write((byte)UpdateInstruction.Delete);
            // The control byte holds the geometric primitive shifted left by one bit, here the
            // area primitive.
            w.Write((byte)((int)GeometricPrimitive.Area << 1)); w.Write(DepthArea);

            // Both placeholders are filled only now, once the header size and the whole stream
            // length are known.
            ms.Position = 0; w.Write(headerLength);
            ms.Position = 16; w.Write((uint)ms.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// Copies the ASCII text into a zero-filled buffer of the given size. A string longer than
        /// the buffer makes CopyTo throw.
        /// </summary>
        internal static byte[] Fixed(string s, int length)
        {
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(s).CopyTo(bytes, 0);
            return bytes;
        }

        [Fact]
        public void UpdateDecodesNodeAndFeatureRecords()
        {
            var baseCell = new DataSetDecoder(CM93DecodeTests.DecodeDictionary());
            Assert.True(baseCell.Decode(new MemoryStream(CM93DecodeTests.MakeCell(5050000, 1230000, 123))));
            // The update decoder takes the base cell's decoded data set, so the base cell must be
            // decoded first.
            var decoder = new UpdateDecoder(CM93DecodeTests.DecodeDictionary(), baseCell.DataSet, null);

            Assert.True(decoder.Decode(new MemoryStream(MakeUpdate())));

            var node = Assert.Single(decoder.Update.NodeRecords);
            Assert.Equal(UpdateInstruction.Modify, node.RecordUpdateInstruction);
            Assert.Equal(5060000, node.Point.x);
            Assert.Equal(1240000, node.Point.y);
            // A depth area is a group 1 feature by its label even without the group flag.
            var feature = Assert.Single(decoder.Update.Features);
            Assert.Equal(DepthArea, feature.RecordId.ObjectLabel);
            Assert.Equal(1, feature.RecordDetails.FeatureGroup);
        }

        [Fact]
        public void UpdateOfTheWrongLengthIsRejected()
        {
            var baseCell = new DataSetDecoder(CM93DecodeTests.DecodeDictionary());
            Assert.True(baseCell.Decode(new MemoryStream(CM93DecodeTests.MakeCell(5050000, 1230000, 123))));
            var update = MakeUpdate();
            // Four zero bytes are appended, so the stream is 4 bytes longer than the size written
            // at offset 16.
            var padded = new byte[update.Length + 4];
            update.CopyTo(padded, 0);

            Assert.Throws<InvalidDataException>(() => new UpdateDecoder(CM93DecodeTests.DecodeDictionary(), baseCell.DataSet, null).Decode(new MemoryStream(padded)));
        }
    }
}
