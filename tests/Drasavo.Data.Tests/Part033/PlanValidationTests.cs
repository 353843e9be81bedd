using System.IO;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.Spatial;
using Xunit;

namespace Drasavo.Data.Tests.Part033
{
    public class PlanValidationTests
    {
        // PlanValidator.FindVoyageENC searches the cells along each leg with the plan's
        // ENCQueryProximity set on the database: a cell within that many nautical miles of the leg
        // is taken, one further off is not.
        [Fact]
        public void CellSearchAlongLegWidensByQueryProximity()
        {
            var db = new S57DBManager(new FolderLookUp(Directory.CreateTempSubdirectory().FullName));
            var cell = new Drasavo.Data.ENC.SQLDB.ENC(string.Empty, string.Empty, null) { TopLeft = new GPoint(0, 51), BottomRight = new GPoint(1, 50) };
            // A leg 0.1° east of the cell: about 3.8 NM off at 50.5°N.
            var leg = new[] { new GPoint(1.1, 50.4), new GPoint(1.1, 50.6) };

            Assert.False(db.VerifyLineQuery(cell, leg));

            db.ENCQueryProximity = 5;
            Assert.True(db.VerifyLineQuery(cell, leg));

            db.ENCQueryProximity = 3;
            Assert.False(db.VerifyLineQuery(cell, leg));
        }
    }
}
