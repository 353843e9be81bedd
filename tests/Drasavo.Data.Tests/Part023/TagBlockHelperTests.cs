/*
 * Round-trips NMEA sentences through TagBlockHelper's tag blocks. Encode wraps a sentence with
 * group, source and line-count fields, taking the source from the shared Constants.SrcID.
 * TryDecode on a fresh helper rejects a block with a bad tag checksum, and one addressed to a
 * different receiver id, and each checksum failure bumps the static
 * IEC450Counters.TagCheckSumError.
 */
using Drasavo.IO.NMEA.IEC61162;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class TagBlockHelperTests
    {
        [Fact]
        public void Encode_ThenDecode_GivesSentenceAndSource()
        {
            // Constants.SrcID is static and Encode takes the source field from it, so it is set
            // before encoding to get the expected s:EI0001.
            Constants.SrcID = "EI0001";
            string datagram = new TagBlockHelper().Encode("$GPGGA,1,2*00\r\n", true, "", "1-2-7");

            Assert.StartsWith("UdPbC\0\\g:1-2-7,s:EI0001,n:", datagram);
            var decoded = new TagBlockHelper();
            Assert.True(decoded.TryDecode(datagram, "EI0002"));
            Assert.True(decoded.IsTagValid);
            Assert.Equal("EI0001", decoded.SourceID);
            Assert.Equal("1-2-7", decoded.Group);
            Assert.Equal("$GPGGA,1,2*00\r\n", decoded.NMEA);
        }

        [Fact]
        public void BadTagChecksum_IsRejectedAndCounted()
        {
            // The counter is shared across tests and may already be non-zero, so only the rise by
            // one is checked.
            int before = IEC450Counters.TagCheckSumError;
            var decoded = new TagBlockHelper();

            Assert.False(decoded.TryDecode("UdPbC\0\\s:GP0001,n:5*00\\$GPHDT,1.0,T*00\r\n", "EI0001"));
            Assert.False(decoded.IsTagValid);
            Assert.Equal(before + 1, IEC450Counters.TagCheckSumError);
        }

        [Fact]
        public void OtherDestination_IsNotForUs()
        {
            Constants.SrcID = "EI0001";
            // VR0001 is the destination, so decoding as EI0002 fails and decoding as VR0001
            // succeeds.
            string datagram = new TagBlockHelper().Encode("$GPHDT,1.0,T*00", true, "VR0001");

            Assert.False(new TagBlockHelper().TryDecode(datagram, "EI0002"));
            Assert.True(new TagBlockHelper().TryDecode(datagram, "VR0001"));
        }
    }
}
