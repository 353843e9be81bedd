/*
 * Checks NMEAParser: parsing standard sentences into talker, sentence id and parameters, rejecting
 * text it cannot read, splitting proprietary sentences, and building a sentence from values that
 * parses back to the same position.
 */
using NMEA;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class NMEAParserTests
    {
        // --- Standard sentences

        [Fact]
        public void GGA_GivesTalkerSentenceAndPositionInDegrees()
        {
            var s = (NMEAStandardSentence)NMEAParser.Parse("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47\r\n");

            Assert.Equal(TalkerIdentifiers.GP, s.TalkerID);
            Assert.Equal(SentenceIdentifiers.GGA, s.SentenceID);
            // Latitude 4807.038 becomes 48 + 7.038/60 = 48.1173, and longitude 01131.000 becomes
            // 11 + 31/60 ≈ 11.516667.
            Assert.Equal(48.1173, (double)s.parameters[1], 4);
            Assert.Equal("N", s.parameters[2]);
            Assert.Equal(11.516667, (double)s.parameters[3], 5);
            Assert.Equal("08", s.parameters[6]);
            Assert.Equal(14, s.parameters.Length);
        }

        /// <summary>
        /// The four null cases are: no leading '$', an unknown talker, an unknown sentence id, and
        /// empty text.
        /// </summary>
        [Theory]
        [InlineData("GPGGA,123519")]
        [InlineData("$XXGGA,1,2")]
        [InlineData("$GPXYZ,1,2")]
        [InlineData("")]
        public void NotASentenceOrUnknownHeader_GivesNull(string text)
        {
            Assert.Null(NMEAParser.Parse(text));
        }

        [Fact]
        public void Proprietary_KeepsMakerAndIdentifier()
        {
            // After the 'P', SKP is read as the maker and DPT as the sentence id, which is then
            // mapped to the standard DPT.
            var p = (NMEAProprietarySentence)NMEAParser.Parse("$PSKPDPT,12.5,0.5*00");

            Assert.Equal(ManufacturerCodes.SKP, p.Manufacturer);
            Assert.Equal("DPT", p.SentenceIDString);
            var s = p.ConvertToNmeaStandardSentence();
            Assert.Equal(SentenceIdentifiers.DPT, s.SentenceID);
            Assert.Equal("12.5", s.parameters[0]);
        }

        // --- Building

        [Fact]
        public void BuildSentence_WritesPositionAsDegreesMinutesAndAValidChecksum()
        {
            string text = NMEAParser.BuildSentence(TalkerIdentifiers.GN, SentenceIdentifiers.GNS,
                null, 48.1173, "N", 11.516667, "E", "A", 8, 0.9, null, null, null, null, "S");

            // A null value leaves an empty field. Latitude and longitude are written as degrees
            // and minutes with four decimals, and the longitude degrees are padded to three
            // digits. The checksum is then compared as two hex digits computed over the text
            // before '*'.
            Assert.StartsWith("$GNGNS,,4807.0380,N,01131.0000,E,A,8,0.9,,,,,S*", text);
            int star = text.IndexOf('*');
            Assert.Equal(NMEAParser.GetCheckSum(text.Substring(0, star)).ToString("X2"), text.Substring(star + 1, 2));
            var back = (NMEAStandardSentence)NMEAParser.Parse(text);
            Assert.Equal(48.1173, (double)back.parameters[1], 4);
        }
    }
}
