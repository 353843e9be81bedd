/*
 * Checks that NRX sentences parsed through NMEAParser merge into one NAVTEX message once the first
 * part is combined with the second.
 */
using Drasavo.IO.NMEA;
using NMEA;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class NRXTests
    {
        private static NRX Part(string text)
        {
            return new NRX((NMEAStandardSentence)NMEAParser.Parse(text));
        }

        [Fact]
        public void TwoParts_CombineIntoOneMessage()
        {
            NRX first = Part("$CRNRX,002,001,07,IE69,1,135600,27,06,2001,241,3,A,NAVAREA I 123/01,GALE WARNING*00");
            NRX second = Part("$CRNRX,002,002,07,IE69,1,135600,27,06,2001,241,3,A, SOLE 45N 012W*00");

            // The first part absorbs the second; after this the merged fields are read from first,
            // while second keeps its own part number.
            first.Combine(second);

            Assert.Equal(2, first.NumberOfSentences);
            Assert.Equal(7, second.SequentialID);
            Assert.Equal(2, second.SentenceNumber);
            Assert.Equal("IE69", first.MessageCode);
            Assert.Equal(2001, first.Year);
            Assert.Equal("A", first.Status);
            // The second part's text is appended as it stands, so its leading space separates
            // WARNING from SOLE, and the comma inside the first part's text survives.
            Assert.Equal("NAVAREA I 123/01,GALE WARNING SOLE 45N 012W", first.Msg);
        }
    }
}
