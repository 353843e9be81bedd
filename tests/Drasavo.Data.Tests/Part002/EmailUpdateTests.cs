using System.IO;
using System.IO.Compression;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC.SQLite;
using Drasavo.Data.S57;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class EmailUpdateTests
    {
        [Fact]
        public void UpdateRequestListsOnlyCellsWithALivePermitAndPacksIt()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var db = new S57DBManager(new FolderLookUp(root));
            var avcs = db.GetENCProduct(ProductTypeEnum.AVCS);
            foreach (var cell in new[] { "GB5X01NE", "GB5X01SW", "GB5X01SE" })
                db.AddedENCFromCatalogueRecord(new CatalogRecord { FilePath = "GB\\" + cell + "\\1\\0\\" + cell + ".000" }, avcs);
            // The permit text is cell name, then expiry, then 48 characters. This cell's expiry
            // lies in the future and GB5X01SW's is already past, so only GB5X01NE may be listed.
            db.AddPermit(new Drasavo.Data.ENC.ENCPermit("GB5X01NE20991231" + new string('A', 48)), avcs);
            db.AddPermit(new Drasavo.Data.ENC.ENCPermit("GB5X01SW20200101" + new string('A', 48)), avcs);
            db.SaveChanges();
            // This is static state. It is set before the request is built because the request
            // takes its SystemId from it, as the round-trip check shows.
            MachineInfo.MachineGUID = "TEST-SYSTEM";

            var manager = new EmailUpdateManager(db);
            var request = manager.CreateAVCSUpdateRequest("ship@example.org", 2.0, 5, db.ENCs.ToList());

            // Each permitted name is followed by a comma. GB5X01SE has no permit and GB5X01SW's
            // permit has expired, so neither appears.
            Assert.Equal("GB5X01NE,", request.PermittedAVCList.Trim());
            var copy = manager.DeSerialise(manager.Serialise(request));
            Assert.Equal("ship@example.org", copy.EmailAddress);
            Assert.Equal("TEST-SYSTEM", copy.SystemId);

            string packet = manager.CreateUpdateRequestPacket(request);
            using (var zip = ZipFile.OpenRead(packet))
                Assert.Single(zip.Entries);
        }
    
        [Fact]
        public void UnpacksAnEncryptedUpdateSentInParts()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string zipPath = Path.Combine(folder, "update.zip");
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("PRODUCTS.TXT").Open()))
                writer.Write(":DATE 20240105 12:00");
            byte[] bytes = File.ReadAllBytes(zipPath);
            File.Delete(zipPath);
            // The archive is cut at its midpoint into .1 and .2 parts. UnpackUpdate is given only
            // the first encrypted name, yet must yield the whole archive's contents.
            int half = bytes.Length / 2;
            File.WriteAllBytes(zipPath + ".1", bytes.Take(half).ToArray());
            File.WriteAllBytes(zipPath + ".2", bytes.Skip(half).ToArray());
            string first = Drasavo.Data.General.RijndaelSimple.EncryptFile(zipPath + ".1");
            Drasavo.Data.General.RijndaelSimple.EncryptFile(zipPath + ".2");
            // The plain parts are removed so that only the encrypted files remain to be unpacked.
            File.Delete(zipPath + ".1");
            File.Delete(zipPath + ".2");

            var manager = new EmailUpdateManager(new S57DBManager(new FolderLookUp(folder)));
            Assert.Equal(zipPath, manager.UnpackUpdate(first));
            Assert.Equal(":DATE 20240105 12:00", File.ReadAllText(Path.Combine(folder, "PRODUCTS.TXT")));
        }

        [Fact]
        public void UnpacksAnArchiveHoldingFolderEntries()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string zipPath = Path.Combine(folder, "update.zip");
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // This is an explicit directory entry of zero length. UnzipOnly must create the
                // folder rather than write it as a file.
                zip.CreateEntry("ENC_ROOT/");
                using (var writer = new StreamWriter(zip.CreateEntry("ENC_ROOT/PRODUCTS.TXT").Open()))
                    writer.Write(":DATE 20240105 12:00");
            }

            Drasavo.Data.Utils.ZipController.UnzipOnly(zipPath, folder);

            Assert.Equal(":DATE 20240105 12:00", File.ReadAllText(Path.Combine(folder, "ENC_ROOT", "PRODUCTS.TXT")));
        }
    }
}
