/*
 * Builds AVCS exchange folders on disk (INFO/PRODUCTS.TXT, PERMIT.TXT and edition/update files
 * under ENC_ROOT) and checks what FileOnlyDBManager reads from them. The nested Folders class
 * roots the layout in a fresh temp folder and supplies the test HW_ID that S63TestData encrypts
 * permits for. Each test writes its files before constructing the manager, and then queries cells,
 * permits, latest editions and bounds.
 */
using System.IO;
using System.Linq;
using Drasavo.Data.ENC.FileOnlyDB;
using Drasavo.Data.ENC.SQLDB;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class FileOnlyDBTests
    {
        // The data folders with the test HW_ID.
        class Folders : FolderLookUp, IFolderLookup
        {
            public Folders(string root) : base(root) { }
            /// <summary>
            /// Explicit reimplementation, so any caller reading HWID through IFolderLookup gets
            /// S63TestData.HwId whatever the base class returns; without it, the permits built by
            /// MakePermit would not match.
            /// </summary>
            string IFolderLookup.HWID => S63TestData.HwId;
        }

        [Fact]
        public void ReadsCellsPermitsAndFilesFromTheFolders()
        {
            var folders = new Folders(Directory.CreateTempSubdirectory().FullName);
            string avcs = folders.AVCSFolder;
            Directory.CreateDirectory(Path.Combine(avcs, "INFO"));
            // Two product rows whose coordinate fields differ: GB5X01NE spans 50.1 to 50.3 and
            // -1.5 to -1.2, while GB5X01SW spans 49.9 to 50.1 and -1.9 to -1.5. Both rows are
            // listed, so ENCs counts 2.
            File.WriteAllLines(Path.Combine(avcs, "INFO", "PRODUCTS.TXT"), new[]
            {
                ":DATE 20240105 12:00", ":VERSION 1", ":ENC",
                "GB5X01NE.000,20240102,3,20240105,1,,50.1,-1.5,50.3,-1.2,",
                "GB5X01SW.000,20240102,1,20240102,0,,49.9,-1.9,50.1,-1.5,"
            });
            // Only GB5X01NE gets a permit, so PermittedENCs must hold exactly one cell even though
            // PRODUCTS.TXT lists two.
            File.WriteAllLines(Path.Combine(avcs, "PERMIT.TXT"), new[] { ":DATE 20240101 12:00", ":VERSION 2", ":ENC", S63TestData.MakePermit("GB5X01NE", "20991231") + ",0,3,GB," });
            foreach (var update in new[] { "0", "1" })
            {
                // Edition 3 is split into update folders 0 and 1, each holding one file whose
                // extension ends in the update number.
                string folder = Path.Combine(avcs, "ENC_ROOT", "GB", "GB5X01NE", "3", update);
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, "GB5X01NE.00" + update), new byte[] { 1 });
            }

            var db = new FileOnlyDBManager(folders, ProductTypeEnum.AVCS);

            Assert.Equal(2, db.ENCs.Count());
            var permitted = db.PermittedENCs.Single();
            Assert.Equal("GB5X01NE", permitted.CellName);
            var cell = db.FindLatest(permitted.ID);
            // The base cell must come from the update-0 folder, and the single file from folder 1
            // is the only update to apply.
            Assert.EndsWith(Path.Combine("3", "0", "GB5X01NE.000"), cell.BaseFilePath);
            Assert.Single(cell.UpdatesToApply);
            // The query box spans longitude -1.4 to -1.3 and latitude 50.2 to 50.25. It lies
            // inside GB5X01NE's range and outside GB5X01SW's range (latitude at most 50.1), so
            // only the permitted cell's ID is returned.
            Assert.Equal(new[] { permitted.ID }, db.FindByBounds(new Drasavo.IO.Spatial.GBounds(-1.4, 50.2, -1.3, 50.25)));
        }

        // A cell kept flat in its edition folder (GB5X01NE/3/GB5X01NE.000, .001, .002) comes with its updates.
        [Fact]
        public void TakesTheUpdatesOfACellKeptFlatInItsEditionFolder()
        {
            var folders = new Folders(Directory.CreateTempSubdirectory().FullName);
            Directory.CreateDirectory(Path.Combine(folders.AVCSFolder, "INFO"));
            File.WriteAllLines(Path.Combine(folders.AVCSFolder, "INFO", "PRODUCTS.TXT"), new[] { ":DATE 20240105 12:00", ":VERSION 1", ":ENC", "GB5X01NE.000,20240102,3,20240105,2,,50.1,-1.5,50.3,-1.2," });
            string edition = Path.Combine(folders.AVCSFolder, "ENC_ROOT", "GB", "GB5X01NE", "3");
            Directory.CreateDirectory(edition);
            foreach (var extension in new[] { ".000", ".001", ".002" })
                File.WriteAllBytes(Path.Combine(edition, "GB5X01NE" + extension), new byte[] { 1 });

            // Here .000, .001 and .002 sit directly in the edition folder with no update
            // subfolders, and the product row names update 2.
            var cell = new FileOnlyDBManager(folders, ProductTypeEnum.AVCS).ENCFileFinder.FindLatest("GB5X01NE");

            Assert.Equal(Path.Combine(edition, "GB5X01NE.000"), cell.BaseFilePath);
            Assert.Equal(new[] { ".001", ".002" }, cell.UpdatesToApply.Select(u => Path.GetExtension(u.FilePath)));
        }

        // PRODUCTS.TXT read on a machine set to a decimal-comma language.
        [Fact]
        public void FindsACellByBoundsUnderADecimalCommaCulture()
        {
            var folders = new Folders(Directory.CreateTempSubdirectory().FullName);
            Directory.CreateDirectory(Path.Combine(folders.AVCSFolder, "INFO"));
            File.WriteAllLines(Path.Combine(folders.AVCSFolder, "INFO", "PRODUCTS.TXT"), new[] { ":DATE 20240105 12:00", ":VERSION 1", ":ENC", "GB5X01NE.000,20240102,3,20240105,1,,50.1,-1.5,50.3,-1.2," });
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Under de-DE the decimal separator is a comma, so culture-sensitive parsing would
            // misread "50.1". The test needs the coordinates read independently of the current
            // culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var db = new FileOnlyDBManager(folders, ProductTypeEnum.AVCS);

                Assert.Single(db.FindByBounds(new Drasavo.IO.Spatial.GBounds(-1.4, 50.2, -1.3, 50.25)));
            }
            finally
            {
                // Restored in finally so that a failing assert does not leave other tests running
                // under de-DE.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
