/*
 * Exercises AISMsg, which parses an AIVDM sentence into a typed report. It covers type 1, 5 and 18
 * decoding, joining two fragments, and rejecting malformed sentences. It also checks that encoding
 * a payload and parsing it again keeps the fields. Finally, it writes 6-bit text into raw byte
 * buffers to check that the report decoders keep names that fill their whole field width.
 */
using Drasavo.IO.NMEA.AIS;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class AISMsgTests
    {
        [Fact]
        public void Type1_DecodesPositionReport()
        {
            var msg = new AISMsg("!AIVDM,1,1,,B,177KQJ5000G?tO`K>RA1wUbN0TKH,0*5C");

            Assert.True(msg.IsValidMessage);
            Assert.Equal(AISMsgProtocol.AIVDM, msg.AISMsgProtocol);
            Assert.Equal(AISMsgType.Type01, msg.AISMsgType);
            var block = msg.CommonNavigationalBlock;
            Assert.Equal(477553000, block.MMSI);
            Assert.Equal(47.582833, block.Latitude, 5);
            Assert.Equal(-122.345833, block.Longitude, 5);
            Assert.Equal(51.0, block.COG, 1);
            Assert.Equal(181, block.HeadingTrue);
        }

        [Fact]
        public void Type5_TwoFragmentsCombine_IntoVoyageReport()
        {
            // Both fragments carry sequential id 1. Combine is called on the first fragment, and
            // the type 5 report is only read afterwards.
            var first = new AISMsg("!AIVDM,2,1,1,A,55?MbV02;H;s<HtKR20EHE:0@T4@Dn2222222216L961O5Gf0NSQEp6ClRp8,0*1C");
            var second = new AISMsg("!AIVDM,2,2,1,A,88888888880,2*25");
            Assert.Equal(1, first.FragmentNumber);
            Assert.Equal(2, second.FragmentCount);
            Assert.Equal(1, second.SequentialId);

            first.Combine(second);

            Assert.Equal(AISMsgType.Type05, first.AISMsgType);
            var voyage = first.VoyagerReport;
            Assert.Equal(351759000, voyage.MMSI);
            Assert.Equal("EVER DIADEM", voyage.VesselName.Trim());
            Assert.Equal("NEW YORK", voyage.Destination.Trim("@/\0\n ".ToCharArray()));
            Assert.Equal(5, voyage.Month);
            Assert.Equal(15, voyage.Day);
        }

        [Fact]
        public void Type18_DecodesClassBReport()
        {
            var msg = new AISMsg("!AIVDM,1,1,,A,B52K>;h00Fc>jpUlNV@ikwpUoP06,0*4C");

            Assert.Equal(AISMsgType.Type18, msg.AISMsgType);
            var b = msg.PositionReportClassB;
            Assert.Equal(338087471, b.MMSI);
            Assert.Equal(0.1, b.SpeedOverGround, 1);
            Assert.Equal(40.68454, b.Latitude, 4);
            Assert.Equal(-74.07213, b.Longitude, 4);
            Assert.Equal(79.6, b.COG, 1);
            Assert.Equal(511, b.HeadingTrue);
        }

        /// <summary>
        /// The three rejected cases are: a sentence that is not AIVDM, an empty payload field, and
        /// a fragment count that is not a number.
        /// </summary>
        [Theory]
        [InlineData("$GPGGA,1,2,3,4,5,6*00")]
        [InlineData("!AIVDM,1,1,,A,,0*00")]
        [InlineData("!AIVDM,x,1,,A,177KQJ5000G,0*00")]
        public void NotAnAisSentence_IsInvalid(string text)
        {
            Assert.False(new AISMsg(text).IsValidMessage);
        }

        [Fact]
        public void Encode_ThenDecode_KeepsThePayload()
        {
            var msg = new AISMsg("!AIVDM,1,1,,B,177KQJ5000G?tO`K>RA1wUbN0TKH,0*5C");
            // The second AISMsg is built from the sentence that Encode produces for the first
            // message's payload bits, so only a round trip through text is tested.
            var again = new AISMsg(new AISMsg().Encode(msg.Data));

            Assert.Equal(msg.CommonNavigationalBlock.MMSI, again.CommonNavigationalBlock.MMSI);
            Assert.Equal(msg.CommonNavigationalBlock.Latitude, again.CommonNavigationalBlock.Latitude);
        }

        [Fact]
        public void Type1_FieldsWrittenOneByOne_KeepTheOthers()
        {
            var block = new AISMsg("!AIVDM,1,1,,B,177KQJ5000G?tO`K>RA1wUbN0TKH,0*5C").CommonNavigationalBlock;

            // Each field is set twice and checked against fields never set, such as MMSI and COG.
            // This shows that a setter rewrites only its own bits.
            block.NavigationStatus = NavigationStatus.Moored;
            block.NavigationStatus = NavigationStatus.NotUnderCommand;
            block.SpeedOverGround = 14.0;
            block.SpeedOverGround = 10.2;
            block.IsDGPSFix = true;
            block.IsDGPSFix = false;
            block.Longitude = -122.345833;
            block.Latitude = 47.582833;
            block.HeadingTrue = 180;
            block.HeadingTrue = 181;
            block.TimeStamp = 30;

            Assert.Equal(477553000, block.MMSI);
            Assert.Equal(NavigationStatus.NotUnderCommand, block.NavigationStatus);
            Assert.Equal(10.2, block.SpeedOverGround, 1);
            Assert.False(block.IsDGPSFix);
            Assert.Equal(-122.345833, block.Longitude, 5);
            Assert.Equal(47.582833, block.Latitude, 5);
            Assert.Equal(51.0, block.COG, 1);
            Assert.Equal(181, block.HeadingTrue);
            Assert.Equal(30, block.TimeStamp);
        }

        /// <summary>
        /// Writes AIS 6-bit text ('@' to '_' are 0 to 31, ' ' to '?' are 32 to 63) from bit on.
        /// </summary>
        private static void PutText(byte[] data, int bit, string text)
        {
            foreach (char c in text)
            {
                // Codes 64 and above lose 64: '@' is 64 and becomes 0, 'A' becomes 1, while ' '
                // (32) stays 32.
                int value = c >= 64 ? c - 64 : c;
                // Six bits per character, highest first. bit is shared across characters, so each
                // character continues where the last one ended.
                for (int b = 5; b >= 0; b--, bit++)
                {
                    // Bits fill each byte from the top. For example, bit 302 falls in byte 37 with
                    // mask 0x80 >> 6 = 0x02.
                    if (((value >> b) & 1) != 0)
                        data[bit / 8] |= (byte)(0x80 >> (bit % 8));
                }
            }
        }

        [Fact]
        public void TextFields_ThatFillTheirWidth_KeepTheLastCharacter()
        {
            byte[] voyage = new byte[53];
            // The message type sits in the top six bits of the first byte, so 5 << 2 stores type
            // 5.
            voyage[0] = 5 << 2;
            // 20 characters take 120 bits, from bit 302 to 421, which fits in the 424 bits of 53
            // bytes.
            PutText(voyage, 302, "PORT OF ROTTERDAM NL");
            var report = new VoyagerReport();
            report.Decode(voyage);

            byte[] partA = new byte[21];
            partA[0] = 24 << 2;
            PutText(partA, 40, "MAERSK MC-KINNEY MOL");
            var a = new StaticDataReport();
            a.Decode(partA);

            byte[] partB = new byte[21];
            partB[0] = 24 << 2;
            // Setting the lowest bit of byte 4 (bit 39) makes the two-bit field at bits 38–39 read
            // 1, which selects part B of the report.
            partB[4] = 1;
            PutText(partB, 48, "SRTABCD");
            // The vendor id fills bits 48 to 89 and the call sign starts right after, at bit 90.
            PutText(partB, 90, "9V12345");
            var b = new StaticDataReport();
            b.Decode(partB);

            Assert.Equal("PORT OF ROTTERDAM NL", report.Destination);
            Assert.Equal("MAERSK MC-KINNEY MOL", a.VesselName);
            Assert.Equal("SRTABCD", b.VenderID);
            Assert.Equal("9V12345", b.CallSign);
        }
    }
}
