/*
 * Checks S-63 permit handling with data made by S63TestData: decrypting a zipped,
 * Blowfish-encrypted cell with its permit, rejecting permits made for another HW_ID, reporting
 * expiry, checking CRCs, and loading a PERMIT.TXT. Each test builds its own reader with a fixed
 * clock and asserts both the returned data and the S63ErrorCode left in the status.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.S57;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;
using ENCPermit = Drasavo.Data.ENC.ENCPermit;

namespace Drasavo.Data.Tests.Part002
{
    public class S63PermitTests
    {
        const string HwId = S63TestData.HwId;
        static readonly byte[] CK2 = S63TestData.CK2;
        static readonly byte[] Cell = Encoding.ASCII.GetBytes("not a real cell, just its bytes");

        static byte[] EncryptCell() => S63TestData.EncryptCell(Cell, CK2);

        /// <summary>
        /// The clock delegate pins "now", so expiry checks give the same result on any run date.
        /// </summary>
        static S57File Reader(DateTime now) => new S57File(new S63Value(HwId), null, () => now);

        [Fact]
        public void DecryptsACellWithItsPermit()
        {
            var file = Reader(new DateTime(2030, 1, 1));
            // The permit expires in 2099, after the 2030 clock, so decoding must succeed and
            // return exactly the original plaintext.
            var stream = file.Decode(EncryptCell(), new ENCPermit(S63TestData.MakePermit("GB5X01NE", "20991231") + ",0,3,GB,"));
            Assert.Equal(S63ErrorCode.NoError, file.FileLoadStatus);
            Assert.Equal(Cell, ((MemoryStream)stream).ToArray());
        }

        [Fact]
        public void RefusesAPermitForAnotherSystem()
        {
            var file = Reader(new DateTime(2030, 1, 1));
            // The permit's keys are encrypted for HW_ID 54321, so with 12345 they do not decrypt:
            // Decode returns null with SSE21, and Validate reports SSE13.
            var permit = new ENCPermit(S63TestData.MakePermit("GB5X01NE", "20991231", "54321"));
            Assert.Null(file.Decode(EncryptCell(), permit));
            Assert.Equal(S63ErrorCode.SSE21, file.FileLoadStatus);
            Assert.Equal(S63ErrorCode.SSE13, permit.Validate(new S63Value(HwId)));
        }

        [Fact]
        public void DecryptsButReportsAnExpiredPermit()
        {
            var file = Reader(new DateTime(2030, 1, 1));
            // The permit expires 2029-12-31, one day before the 2030-01-01 clock. The cell still
            // decrypts, but the status is SSE25.
            var permit = new ENCPermit(S63TestData.MakePermit("GB5X01NE", "20291231"));
            Assert.NotNull(file.Decode(EncryptCell(), permit));
            Assert.Equal(S63ErrorCode.SSE25, file.FileLoadStatus);
            // Checked 11 days before expiry, ValidateExpiry gives SSE20.
            Assert.Equal(S63ErrorCode.SSE20, permit.ValidateExpiry(new DateTime(2029, 12, 20)));
        }

        [Fact]
        public void RejectsABadCRC()
        {
            var file = Reader(DateTime.UtcNow);
            uint crc = System.IO.Hashing.Crc32.HashToUInt32(Cell);
            // The CRC is passed as eight uppercase hex digits; flipping its lowest bit must give
            // SSE16.
            Assert.Equal(S63ErrorCode.NoError, file.DoCRCCheck(new MemoryStream(Cell), crc.ToString("X8")));
            Assert.Equal(S63ErrorCode.SSE16, file.DoCRCCheck(new MemoryStream(Cell), (crc ^ 1).ToString("X8")));
        }

        [Fact]
        public void PermitFileInstallsAndValidatesItsPermits()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // Four entries: a valid permit, one made for HW_ID 99999, a malformed short line, and
            // an :ECS section header.
            File.WriteAllLines(Path.Combine(folder, "PERMIT.TXT"), new[]
            {
                ":DATE 20240101 12:00", ":VERSION 2", ":ENC",
                S63TestData.MakePermit("GB5X01NE", "20991231") + ",0,3,GB,",
                S63TestData.MakePermit("GB5X01SW", "20991231", "99999") + ",0,1,GB,",
                "GB5X01XX2099", ":ECS"
            });
            var permits = new ENCPermitFile();
            var installer = new PermitInstaller(permits);
            Assert.Equal(S63ErrorCode.NoError, installer.LoadPermitFile(folder));
            // The malformed line is still stored, with LoadStatus SSE12.
            Assert.Equal(3, permits.ENC.Count);
            Assert.Equal(S63ErrorCode.SSE12, permits.FindPermit("GB5X01XX").LoadStatus);
            // SSE13 comes from the GB5X01SW permit made for another HW_ID. FindPermit matches cell
            // names regardless of case.
            Assert.Equal(S63ErrorCode.SSE13, installer.Validate(new S63Value(HwId)));
            Assert.Equal(S63ErrorCode.NoError, permits.FindPermit("GB5X01NE").Validity);
            Assert.Equal(3, permits.FindPermit("gb5x01ne").Edition);
            Assert.Equal(S63ErrorCode.SSE11, installer.LoadPermitFile(Path.Combine(folder, "missing")));
        }
    }
}
