using Drasavo.IO.NMEA.Asterix;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class Cat240DecoderTests
    {
        /// <summary>
        /// A CAT240 video record: data source, type, index, nano header, format (8 bit), counts and
        /// one low data block of four cells.
        /// </summary>
        private static byte[] Record(byte resolution = 4)
        {
            var body = new List<byte>();
            body.AddRange(new byte[] { 0xE7, 0xC0 });                 // FSPEC: items 1,2,3,6,7 + FX, items 8,9
            body.AddRange(new byte[] { 7, 9 });                       // SAC, SIC
            body.Add(2);                                              // video message
            body.AddRange(new byte[] { 0, 0, 0, 16 });                // message index
            body.AddRange(new byte[] { 0x40, 0x00, 0x41, 0x00 });     // start / end azimuth
            body.AddRange(new byte[] { 0, 0, 0, 0 });                 // start range
            body.AddRange(new byte[] { 0x05, 0xF5, 0xE1, 0x00 });     // cell duration 1e8 fs = 100 ns
            body.AddRange(new byte[] { 0, resolution });              // no compression, resolution
            body.AddRange(new byte[] { 0, 1, 0, 0, 4 });              // 1 valid block, 4 cells
            body.AddRange(new byte[] { 1, 10, 20, 30, 40 });          // one low data block
            var record = new List<byte> { 240, 0, (byte)(body.Count + 3) };
            record.AddRange(body);
            return record.ToArray();
        }

        [Fact]
        public void Decode_ReadsHeaderAndCells()
        {
            var decoder = new MessageDecoder();

            var message = (Cat240Message)decoder.Decode(Record());

            Assert.Equal(240, message.Cat);
            Assert.Equal(7, message.SystemAreaCode);
            Assert.Equal(16, message.MsgIndex);
            Assert.Equal(90.0, message.Start_Az, 6);
            Assert.Equal(91.40625, message.End_Az, 6);
            Assert.Equal(4, message.NB_Cells);
            Assert.Equal(new long[] { 10, 20, 30, 40 }, message.CellQueue.Select(c => c.Amplitude));
            Assert.Equal(100, message.TotalAmplitude);
            Assert.Equal(59.958, message.Distance, 3);
            Assert.Equal(59.958, decoder.Cat240Range, 3);
        }

        [Fact]
        public void FourBitResolution_GivesTwoCellsPerByte()
        {
            var message = (Cat240Message)new MessageDecoder().Decode(Record(3));

            Assert.Equal(new long[] { 0, 10, 1, 4, 1, 14, 2, 8 }, message.CellQueue.Select(c => c.Amplitude));
        }

        [Fact]
        public void OtherCategory_GivesNoMessage()
        {
            byte[] data = Record();
            data[0] = 48;

            Assert.Null(new MessageDecoder().Decode(data));
        }

        [Fact]
        public void NanoVideoHeader_GivesAzimuthAndRangeOfItsOwnBytes()
        {
            var body = new List<byte>();
            body.AddRange(new byte[] { 0xEB, 0xC0 });                 // FSPEC: items 1,2,3,5,7 + FX, items 8,9
            body.AddRange(new byte[] { 7, 9 });                       // SAC, SIC
            body.Add(2);                                              // video message
            body.AddRange(new byte[] { 0, 0, 0, 16 });                // message index
            body.AddRange(new byte[] { 0x40, 0x00, 0x41, 0x00 });     // start / end azimuth
            body.AddRange(new byte[] { 0, 0, 0, 0 });                 // start range
            body.AddRange(new byte[] { 0, 0, 0, 100 });               // cell duration 100 ns
            body.AddRange(new byte[] { 0, 4 });                       // no compression, 8 bit
            body.AddRange(new byte[] { 0, 1, 0, 0, 4 });              // 1 valid block, 4 cells
            body.AddRange(new byte[] { 1, 10, 20, 30, 40 });          // one low data block
            var record = new List<byte> { 240, 0, (byte)(body.Count + 3) };
            record.AddRange(body);

            var message = (Cat240Message)new MessageDecoder().Decode(record.ToArray());

            Assert.Equal(90.0, message.Start_Az, 6);
            Assert.Equal(91.40625, message.End_Az, 6);
            Assert.Equal(new long[] { 10, 20, 30, 40 }, message.CellQueue.Select(c => c.Amplitude));
            Assert.Equal(59.958, message.Distance, 3);
        }
    }
}
