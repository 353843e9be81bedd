/*
 * Builds a chart database in a temporary folder with two AVCS cells, each from a catalogue record
 * and with a permit. Only one cell gets a file on disk and an applied update matching its UPDN=0.
 * The status report must then count one on board, one up to date and two permitted.
 */
using System;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.S57;
using Quamero.Sqlite;
using Xunit;

namespace Drasavo.Data.Tests.Part017
{
    public class ENCStatusReportTests
    {
        [Fact]
        public void CountsCellsOnBoardUpToDateAndPermitted()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var db = new S57DBManager(new FolderLookUp(root));
            var avcs = db.GetENCProduct(ProductTypeEnum.AVCS);
            foreach (var cell in new[] { "GB5X01NE", "GB5X01SW" })
            {
                db.AddedENCFromCatalogueRecord(new CatalogRecord { FilePath = "GB\\" + cell + "\\2\\0\\" + cell + ".000", Comment = "EDTN=2,UPDN=0" }, avcs);
                db.AddPermit(new Drasavo.Data.ENC.ENCPermit(cell + "20991231" + new string('A', 48)), avcs);
            }
            var onBoard = db.GetAVCSByName("GB5X01NE");
            Directory.CreateDirectory(Path.GetDirectoryName(onBoard.FileName));
            File.WriteAllBytes(onBoard.FileName, new byte[] { 1 });
            onBoard.ReferenceDate = DateTime.UtcNow;
            onBoard.LastUpdateNumberApplied = 0;
            db.SaveChanges();

            // The report runs over a second manager on the same folder, so it sees only what
            // SaveChanges stored; without that call the on-board cell's reference date and update
            // number would not reach it.
            var report = ENCStatusReport.RunENCStatusReport(new S57DBManager(new FolderLookUp(root)));

            Assert.Equal(1, report.OnBoardCount);
            Assert.Equal(1, report.OnBoardUptodateCount);
            Assert.Equal(2, report.PermittedCount);
            Assert.Equal(2, report.ENCCollection.Count());
        }
    }
}
