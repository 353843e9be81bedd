/*
 * Exercises CellValidationResultsHelper.Process on a one-leg route along 50° N from 0° to 1° E.
 * The first test passes no cell loader and checks only the corridor the helper builds as its clip
 * path, in coordinates from the same MercatorProjection. The second registers one S-102 cell in a
 * temporary S-100 database and reaches it through a stub loader. It checks that the results of one
 * Process call are replaced, not added to, by the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.SkiaUI.S101ENCProvider;
using Xunit;

namespace Drasavo.Data.Tests.Part031
{
    public class CellValidationResultsHelperTests
    {
        [Fact]
        public async Task ProcessBuildsTheCorridorAroundTheRouteLegs()
        {
            var projection = new MercatorProjection();
            // There is no cell loader, so the test looks only at the geometry.
            var helper = new CellValidationResultsHelper(projection, null);
            var route = new Route();
            // The cross-track limit is set on the leg's first point.
            route.AddRoutePoint(50, 0).CrossTrackLimit = 1000;
            route.AddRoutePoint(50, 1);

            Assert.True(await helper.Process(new Annotations(), route));

            // The clip path holds the leg and 1000 m either side of it, nothing 0.1° (11 km) off.
            var onLeg = projection.Project(new GPoint(0.5, 50));
            // 0.005° of latitude is about 556 m north, inside the 1000 m half-width.
            var beside = projection.Project(new GPoint(0.5, 50.005));
            var off = projection.Project(new GPoint(0.5, 50.1));
            Assert.True(helper.ClipPath.Contains((float)onLeg.x, (float)onLeg.y));
            Assert.True(helper.ClipPath.Contains((float)beside.x, (float)beside.y));
            Assert.False(helper.ClipPath.Contains((float)off.x, (float)off.y));
        }

        [Fact]
        public async Task ASecondProcessReportsOnlyItsOwnAnnotations()
        {
            // Each run gets a unique folder, which the finally block removes whatever the outcome.
            string work = Path.Combine(Path.GetTempPath(), "cvrh-" + Guid.NewGuid().ToString("N"));
            try
            {
                var db = new S100_DatabaseManager(work);
                var cell = new S100_DatasetDiscovery { CellName = "102TEST", FileName = "102TEST.h5", DataCoverage = new S100_DataCoverage() };
                cell.ProductSpecification.ProductIdentifier = "S-102";
                db.AddDiscoveryItem(cell);
                var helper = new CellValidationResultsHelper(new MercatorProjection(), new Loader(db));
                var route = new Route();
                route.AddRoutePoint(50, 0).CrossTrackLimit = 1000;
                route.AddRoutePoint(50, 1);
                var shoal = new Annotations();
                // One annotation sits at the middle of the leg and names the registered cell by
                // its CellName.
                shoal.AddAnnotationPoint(new AnnotationPoint(50, 0.5) { FeatureType = nameof(WaterLevelAdjustmentS102Feature), CellName = "102TEST", DisplayText = "3.2 m" });

                await helper.Process(shoal, route);
                // Results is indexed by the discovery item registered for that cell name.
                Assert.Single(helper.Results[cell]);

                // The route checked again with no findings: the shoal of the first run is gone.
                await helper.Process(new Annotations(), route);
                Assert.Empty(helper.Results);
            }
            finally
            {
                if (Directory.Exists(work))
                    Directory.Delete(work, true);
            }
        }

        /// <summary>
        /// Only the database and the lookup by cell name do anything; every other member returns
        /// null or an empty array.
        /// </summary>
        private class Loader : ICellModelLoader
        {
            public Loader(S100_DatabaseManager db) { S100_DatabaseManager = db; }
            public S100_DatabaseManager S100_DatabaseManager { get; }
            public string[] ENCKeys => new string[0];
            public S101Cache S101Cache => null;
            public Drasavo.Data.IHO.Cache S57Cache => null;
            public IS57ENC LookupS57(S100_DatasetDiscovery dataSetDiscoveryItem) => null;
            public IDataSetDiscovery FindProductByCellName(string productKey, string cellName) => S100_DatabaseManager.FindProductByCellName(productKey, cellName);
            public IEnumerable<IDataSetDiscovery> FindProductsByKey(string productKey) => new IDataSetDiscovery[0];
            public ICellDataModel GetModel(IDataSetDiscovery dataSetDiscoveryItem) => null;
            public ICellStaticData GetStaticData(IDataSetDiscovery dataSetDiscoveryItem) => null;
        }
    }
}
