/*
 * Checks NmeaHelper's checksum handling and its detection of the sensor that sent a sentence. A
 * checksum made by AddChecksum must pass ValidateCheckSum. AutoDetecNmeaMessageType must map each
 * talker and sentence pair to an NmeaSensor, or to unKnown.
 */
using Drasavo.IO.NMEA;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class NmeaHelperTests
    {
        // --- Checksum

        [Fact]
        public void ValidateCheckSum_AcceptsGoodAndRejectsBadChecksum()
        {
            var helper = new NmeaHelper();

            Assert.True(helper.ValidateCheckSum("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47\r\n"));
            // Differs from the line above only in the last checksum digit.
            Assert.False(helper.ValidateCheckSum("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*48\r\n"));
            // A sentence without a '*' checksum field is rejected.
            Assert.False(helper.ValidateCheckSum("$GPGGA,123519,4807.038,N"));
            // With false as the second argument, this sentence passes even without a line end and
            // with the fixed checksum FF.
            Assert.True(helper.ValidateCheckSum("$GPGGA,123519*FF", false));
        }

        [Fact]
        public void AddChecksum_GivesASentenceThatValidates()
        {
            var helper = new NmeaHelper();

            string sentence = helper.AddChecksum("$HEHDT,123.4,T");

            // AddChecksum's result ends in whitespace, which is trimmed before comparing.
            Assert.Equal("$HEHDT,123.4,T*2B", sentence.TrimEnd());
            // The untrimmed output is validated, so the line end AddChecksum adds is one
            // ValidateCheckSum accepts.
            Assert.True(helper.ValidateCheckSum(sentence));
        }

        // --- Sensor detection

        [Theory]
        [InlineData("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47", NmeaSensor.GNSS)]
        [InlineData("$HEHDT,123.4,T*2B", NmeaSensor.Gyro)]
        [InlineData("$IIMWV,045.0,R,12.5,N,A*00", NmeaSensor.Anemometer)]
        [InlineData("$SDDPT,12.5,0.5*00", NmeaSensor.EchoSounder)]
        [InlineData("!AIVDM,1,1,,B,177KQJ5000G?tO`K>RA1wUbN0TKH,0*5C", NmeaSensor.AIS)]
        [InlineData("$RATTM,01,1.5,045.0,T,10.0,090.0,T,0.5,6.0,N,TGT1,T,,120000.00,A*00", NmeaSensor.ARPA)]
        [InlineData("$CRNRX,001,001,00,IE69,1,135600.27,27,06,2001,241,3,A,==========================*09", NmeaSensor.NavTex)]
        [InlineData("$EIALF,1,1,0,120000.00,A,W,A,,192,1,1,0,LOST TARGET*00", NmeaSensor.unKnown)]
        [InlineData("garbage", NmeaSensor.unKnown)]
        public void AutoDetect_NamesTheSensorOfASentence(string sentence, NmeaSensor expected)
        {
            // Several rows carry a *00 checksum yet expect a named sensor. An EIALF sentence and
            // plain text both give unKnown.
            Assert.Equal(expected, new NmeaHelper().AutoDetecNmeaMessageType(sentence));
        }
    }
}
