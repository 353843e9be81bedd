using System.IO;
using System.Linq;
using System.Reflection;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.FileOnlyDB;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Xunit;
using ChartCell = Drasavo.Data.Tests.Part029.ENCDisplayTests;

namespace Drasavo.Data.Tests.Part002
{
    public class ENCQueryTests
    {
        // An empty edition 1 of the cell GB5X01NE.
        static S57ENCDataSet NewDataSet()
        {
            var dataSet = new S57ENCDataSet();
            dataSet.DataSetGeneralInformationRecord = new S57DataSetGeneralInformationRecord(1);
            dataSet.DataSetGeneralInformationRecord.DataSetIdentification.DataSetName = "GB5X01NE.000";
            dataSet.DataSetGeneralInformationRecord.DataSetIdentification.EditionNumber = "1";
            dataSet.DataSetGeographicReferenceRecord = new S57DataSetGeographicReferenceRecord(new S57DataSetParameterField(2));
            return dataSet;
        }

        // A model of a cell with one wreck (OBJL 159) at 50.2N 1.3W on an isolated node.
        static IHOENCDataModel WreckModel()
        {
            var dataSet = NewDataSet();
            var node = new S57VectorRecord(RecordName.VectorIsolatedNode, 7);
            node.AddCoordinates2D(new S57CoordinateField2D(new[] { new GPoint(-13000000, 502000000) }));
            dataSet.AddVector(node);
            var wreck = new S57FeatureRecord(new S57FeatureRecordIdentifierField(9, GeometricPrimitive.Point, 2, 159));
            wreck.ObjectIdentifierField = new S57FeatureRecordObjectIdentifierField(540, 9, 1);
            wreck.AddSpatialPointers(new[] { new SpatialPointer(node.RecordId.RecordIdentifier) });
            dataSet.AddFeature(wreck);

            var stream = new MemoryStream();
            new BaseCellEncoder(dataSet).Encode(new BinaryWriter(stream));
            stream.Position = 0;
            var model = new IHOENCDataModel();
            model.CreateModel(new S57Decoder().Decode(stream));
            return model;
        }

        [Fact]
        public void FindsTheHazardNearARouteLegButNotFarFromIt()
        {
            // With angular coordinates, a GPoint is longitude then latitude, in degrees.
            var query = new Drasavo.Data.Query.Query() { AngularCoordinates = true };
            query.AddModel(WreckModel());

            // The wreck is at 50.2N. This leg passes 0.0005 degree of latitude (about 56 m) away,
            // and the far leg passes 0.1 degree (about 11 km) away. Both searches use the same
            // 200.
            var near = query.FeaturesNearLine(new[] { new GPoint(-1.4, 50.2005), new GPoint(-1.2, 50.2005) }, 200);
            var far = query.FeaturesNearLine(new[] { new GPoint(-1.4, 50.3), new GPoint(-1.2, 50.3) }, 200);

            Assert.Equal(159, (int)near.Single().GeoObjectLabel);
            Assert.Empty(far);
            Assert.Single(query.FeaturesInBounds(new GBounds(-1.31, 50.19, -1.29, 50.21)));
        }

        [Fact]
        public void ASecondSearchOnTheSameQueryFindsTheHazardAgain()
        {
            var query = new Drasavo.Data.Query.Query() { AngularCoordinates = true };
            query.AddModel(WreckModel());
            var leg = new[] { new GPoint(-1.4, 50.2005), new GPoint(-1.2, 50.2005) };

            // The first result is discarded. The assert checks that a search leaves the query able
            // to find the same feature again.
            query.FeaturesNearLine(leg, 200);

            Assert.Equal(159, (int)query.FeaturesNearLine(leg, 200).Single().GeoObjectLabel);
        }

        // --- route validation

        [Fact]
        public void UnderKeelClearanceTakesTheCellsZoneOfConfidence()
        {
            // One box, a quality area of CATZOC 4 (zone C) and a depth area of 12 m, as a cell in
            // the AVCS folder that the file-only database reads.
            var dataSet = NewDataSet();
            ulong box = ChartCell.Box(dataSet, 1, -1.4, 50.1, -1.2, 50.3);
            // Both areas use the same box, so the route point at 50.2N 1.3W falls in both. The
            // depth comes from DRVAL1 and the zone from CATZOC.
            ChartCell.AddFeature(dataSet, 20, GeometricPrimitive.Area, 2, (ushort)GeoObjectLabel.M_QUAL, box, new IHOAttrValue((ushort)IHOAttribute.CATZOC, "4"));
            ChartCell.AddFeature(dataSet, 21, GeometricPrimitive.Area, 1, (ushort)GeoObjectLabel.DEPARE, box, new IHOAttrValue((ushort)IHOAttribute.DRVAL1, "12"));
            var folders = new ENCDatabaseTests.TestFolders(Directory.CreateTempSubdirectory().FullName);
            Directory.CreateDirectory(Path.Combine(folders.AVCSFolder, "INFO"));
            // Edition 1 here matches the dataset's edition and the "1" folder below.
            File.WriteAllLines(Path.Combine(folders.AVCSFolder, "INFO", "PRODUCTS.TXT"), new[] { ":DATE 20240105 12:00", ":VERSION 1", ":ENC", "GB5X01NE.000,20240102,1,20240105,0,,50.1,-1.5,50.3,-1.2," });
            string cellFolder = Directory.CreateDirectory(Path.Combine(folders.AVCSFolder, "ENC_ROOT", "GB", "GB5X01NE", "1")).FullName;
            using (var file = File.Create(Path.Combine(cellFolder, "GB5X01NE.000")))
                new BaseCellEncoder(dataSet).Encode(new BinaryWriter(file));
            var db = new FileOnlyDBManager(folders, ProductTypeEnum.AVCS);
            var point = new Route().AddRoutePoint(50.2, -1.3);

            var depth = new ENCValidator(db, new Cache(new S63Value(folders.HWID), folders.RootFolder, false)).calculateUnderKeelClearance(db.ENCs, point, 5, 20);

            Assert.Equal(12, depth);
            Assert.Equal((int)CATZOC.C, point.Catzoc);
        }

        [Fact]
        public void AreaToBeAvoidedIsFoundAmongSeveralRestrictions()
        {
            // A restricted area whose RESTRN is the S-57 list "1,14", with restricted areas off
            // and areas to be avoided on; the feature filter of ValidateRoute, below its gate.
            var record = new FeatureRecordID(RecordName.Feature, 1, objectLabel: (int)GeoObjectLabel.RESARE) { ObjectGeometricPrimitive = GeometricPrimitive.Area };
            var area = new Feature(new ObjectID(550, 1, 1), record);
            area.UpdateAttributes(new[] { new IHOAttrValue((ushort)IHOAttribute.RESTRN, "1,14") });
            // No database or cache is given, because only the feature filter is called.
            var validator = new ENCValidator(null, null) { IncludeRestrictedAreas = false };

            // The filter is private and reached by name, so renaming it or changing its parameters
            // fails this test only at run time.
            var accepted = (bool)typeof(ENCValidator).GetMethod("PreAcceptFeature", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(validator, new object[] { area });

            Assert.True(accepted);
        }
    }
}
