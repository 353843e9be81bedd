/*
 * Feeds CellValidation.ProcessResults a hand-built result map for one ENC cell, holding a depth
 * area and a caution area that share the same crossing point pair, and checks the alerts posted to
 * a RouteMonitoringDevice. The danger classes are static ENCValidator lists, so the test sets them
 * first. The depth area gives a category A under-keel alarm against the safety contour. The
 * caution area gives a special-condition caution naming the cell, which becomes a warning once the
 * device flag is set.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Drasavo.Data.Query;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Quamero.SkiaUI.Utils;
using Xunit;
using GeometricPrimitive = Quamero.Data.IHO.GeometricPrimitive;

namespace Drasavo.Data.Tests.Part030
{
    public class CellValidationTests
    {
        /// <summary>
        /// Builds an area-primitive feature whose record carries the object class as its label,
        /// with the id used in both the record and the ObjectID.
        /// </summary>
        private static Feature Area(GeoObjectLabel label, uint id)
        {
            var record = new FeatureRecordID(RecordName.Feature, id, objectLabel: (int)label) { ObjectGeometricPrimitive = GeometricPrimitive.Area };
            return new Feature(new ObjectID(550, id, 1), record);
        }

        [Fact]
        public void ProcessResultsTurnsValidationResultsIntoAlerts()
        {
            // The host names the S-57 danger classes.
            ENCValidator.DangerAreas = new[] { GeoObjectLabel.DEPARE };
            ENCValidator.DangerLines = new GeoObjectLabel[0];
            ENCValidator.DangerPoints = new GeoObjectLabel[0];
            var device = new RouteMonitoringDevice(1000, null);
            var validation = new CellValidation(device);
            var cell = new Drasavo.Data.ENC.SQLDB.ENC(new Product { CellName = "GB512345" }, "", "", null);
            var crossing = new HashSet<PointPair> { new PointPair(new GPoint(0, 0), new GPoint(1, 1)) };
            var shallow = Area(GeoObjectLabel.DEPARE, 1);
            var caution = Area(GeoObjectLabel.CTNARE, 2);
            var results = new ConcurrentDictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>>();
            results[cell] = new Dictionary<ICellFeature, HashSet<PointPair>> { [shallow] = crossing, [caution] = crossing };

            // Both features' crossings are processed in one call, and the test expects true for
            // this input.
            Assert.True(validation.ProcessResults(results));

            // The depth area crosses the safety contour: one category A alarm.
            var alarm = device.AlarmDictionary.Values.Single(a => a.Type == AlertType.UnderKeel);
            Assert.Equal(AlertPriority.Alarm, alarm.Priority);
            Assert.Equal("SafetyContour", alarm.ObjectID);
            Assert.True(alarm.IsCategoryA);
            // The caution area is an area for which special conditions exist: a caution naming the cell.
            var special = device.AlarmDictionary.Values.Single(a => a.Type == AlertType.SpecialCondition);
            Assert.Equal(AlertPriority.Caution, special.Priority);
            Assert.Contains("GB512345", special.Message);
            // Exactly two alerts: one per feature, with no duplicates from the shared crossing
            // set.
            Assert.Equal(2, device.AlarmDictionary.Count);

            // Set up as warnings, the same results raise the special condition as a warning.
            device.AreaForWhichSpecialConditionExisitIsWarnning = true;
            device.AlarmDictionary.Clear();
            validation.ProcessResults(results);
            Assert.Equal(AlertPriority.Warning, device.AlarmDictionary.Values.Single(a => a.Type == AlertType.SpecialCondition).Priority);
        }
    }
}
