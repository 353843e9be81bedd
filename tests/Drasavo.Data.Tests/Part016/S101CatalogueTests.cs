/*
 * Tests the S-101 feature and portrayal catalogues and the builder that turns a decoded cell into
 * a feature model. The constructor writes both catalogues under work/S100/S-101 before each test,
 * and Dispose deletes the tree. S101CatalogueManager loads them from the work folder.
 * S101ENCBuilder then combines a cell decoded from S101DecoderTests.EncodeCell with the manager's
 * catalogue, resolving catalogue codes, attributes, geometry and feature associations. The
 * FeatureCatalogue string is also used by S100DatabaseManagerTests as an import source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.S57;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// Writes a small S-101 feature catalogue and portrayal catalogue under
    /// &lt;work&gt;/S100/S-101, loads them through S101CatalogueManager and builds the cell model of
    /// the encoded test cell.
    /// </summary>
    public class S101CatalogueTests : IDisposable
    {
        internal readonly string work = Path.Combine(Path.GetTempPath(), "s101cat-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Internal so that S100DatabaseManagerTests can import it after renaming the product. It
        /// declares two enumeration attributes and three feature types: a point buoy, a surface
        /// depth area and a curve coastline.
        /// </summary>
        internal const string FeatureCatalogue =
            "<S100FC:S100_FC_FeatureCatalogue xmlns:S100FC='http://www.iho.int/S100FC/5.0'>" +
            "<S100FC:name>S-101 test</S100FC:name><S100FC:scope>ENC</S100FC:scope><S100FC:fieldOfApplication>navigation</S100FC:fieldOfApplication>" +
            "<S100FC:versionNumber>1.2.0</S100FC:versionNumber><S100FC:versionDate>2026-01-01</S100FC:versionDate><S100FC:productId>S-101</S100FC:productId>" +
            "<S100FC:producer>test</S100FC:producer>" +
            "<S100FC:S100_FC_SimpleAttributes>" +
            "<S100FC:S100_FC_SimpleAttribute><S100FC:name>Buoy shape</S100FC:name><S100FC:definition>shape</S100FC:definition><S100FC:code>buoyShape</S100FC:code><S100FC:alias>BOYSHP</S100FC:alias><S100FC:valueType>enumeration</S100FC:valueType></S100FC:S100_FC_SimpleAttribute>" +
            "<S100FC:S100_FC_SimpleAttribute><S100FC:name>Colour</S100FC:name><S100FC:definition>colour</S100FC:definition><S100FC:code>colour</S100FC:code><S100FC:alias>COLOUR</S100FC:alias><S100FC:valueType>enumeration</S100FC:valueType></S100FC:S100_FC_SimpleAttribute>" +
            "</S100FC:S100_FC_SimpleAttributes>" +
            "<S100FC:S100_FC_FeatureTypes><S100FC:S100_FC_FeatureType isAbstract='false'><S100FC:name>Lateral buoy</S100FC:name><S100FC:definition>buoy</S100FC:definition>" +
            "<S100FC:code>BuoyLateral</S100FC:code><S100FC:alias>BOYLAT</S100FC:alias><S100FC:featureUseType>geographic</S100FC:featureUseType><S100FC:permittedPrimitives>point</S100FC:permittedPrimitives>" +
            "</S100FC:S100_FC_FeatureType><S100FC:S100_FC_FeatureType isAbstract='false'><S100FC:name>Depth area</S100FC:name><S100FC:definition>depths</S100FC:definition>" +
            "<S100FC:code>DepthArea</S100FC:code><S100FC:alias>DEPARE</S100FC:alias><S100FC:featureUseType>geographic</S100FC:featureUseType><S100FC:permittedPrimitives>surface</S100FC:permittedPrimitives>" +
            "</S100FC:S100_FC_FeatureType><S100FC:S100_FC_FeatureType isAbstract='false'><S100FC:name>Coastline</S100FC:name><S100FC:definition>coast</S100FC:definition>" +
            "<S100FC:code>Coastline</S100FC:code><S100FC:alias>COALNE</S100FC:alias><S100FC:featureUseType>geographic</S100FC:featureUseType><S100FC:permittedPrimitives>curve</S100FC:permittedPrimitives>" +
            "</S100FC:S100_FC_FeatureType></S100FC:S100_FC_FeatureTypes>" +
            "</S100FC:S100_FC_FeatureCatalogue>";

        public S101CatalogueTests()
        {
            string folder = Path.Combine(work, "S100", "S-101");
            // The Rules folder is created empty, and the portrayal catalogue file sits beside it
            // under PortrayalCatalogue.
            Directory.CreateDirectory(Path.Combine(folder, "PortrayalCatalogue", "Rules"));
            File.WriteAllText(Path.Combine(folder, "FeatureCatalog.xml"), FeatureCatalogue);
            File.WriteAllText(Path.Combine(folder, "PortrayalCatalogue", "portrayal_catalogue.xml"),
                "<portrayalCatalog productId='S-101' version='1.0'>" +
                "<context><parameter id='SafetyContour'><description><name>Safety contour</name></description><type>Double</type><default>30.0</default></parameter></context>" +
                "<viewingGroups><viewingGroup id='27010'><description><name>buoys</name><description>buoys</description></description></viewingGroup></viewingGroups>" +
                "<viewingGroupLayers><viewingGroupLayer id='1'><description><name>Standard</name><description>s</description></description><viewingGroup>27010</viewingGroup></viewingGroupLayer>" +
                "<viewingGroupLayer id='2'><description><name>Other</name><description>o</description></description></viewingGroupLayer></viewingGroupLayers>" +
                "<displayModes><displayMode id='Other'><description><name>Other Information</name><description>all</description></description><viewingGroupLayer>1</viewingGroupLayer></displayMode></displayModes>" +
                "</portrayalCatalog>");
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        [Fact]
        public void FeatureCatalogueLoadsHeaderAttributesAndFeatureTypes()
        {
            // The feature catalogue is loaded from the folder that holds FeatureCatalog.xml, not
            // from the file path.
            var catalogue = new S100FeatureCatalogue(Path.Combine(work, "S100", "S-101"));

            Assert.Equal("1.2.0", catalogue.VersionNumber);
            Assert.Equal("S-101", catalogue.ProductId);
            // Attributes are keyed by code, and Alias is a collection that here holds the single
            // alias.
            Assert.Equal("BOYSHP", catalogue.SimpleAttributes["buoyShape"].Alias.Single());
            Assert.Equal("Lateral buoy", catalogue.FeatureTypes["BuoyLateral"].Name);
            Assert.False(catalogue.FeatureTypes["BuoyLateral"].IsAbstract);
        }

        [Fact]
        public void PortrayalCatalogueSetsContextAndShowsTheLayersOfTheDisplayMode()
        {
            var manager = new S101CatalogueManager(work);
            var portrayal = manager.S101PortrayalCatalogue;

            Assert.Equal("30.0", portrayal.Context["SafetyContour"].DefaultValue);
            // The default keeps its text "30.0", while the declared type Double comes out as real
            // in the context parameters.
            Assert.Equal("real", portrayal.CreateContextParametersDefaultsFromPortrayal().Single().Type);
            // "Other Information" names layer 1 only: layer 2 stays independent and hidden.
            Assert.True(portrayal.S101ENCDisplayOptions.ViewingGroupLayersEnabledDictionary["1"].IsEnabled);
            Assert.False(portrayal.S101ENCDisplayOptions.ViewingGroupLayersEnabledDictionary["2"].IsEnabled);
            Assert.True(portrayal.S101ENCDisplayOptions.ViewingGroupsEnabledDictionary["27010"].IsEnabled);
            // Layer 2 belongs to no display mode, so it is the only independent layer.
            Assert.Equal(new[] { "2" }, portrayal.IndependentViewingGroupLayers.Select(l => l.ID));

            // The update returns true when the value changes and passes the updated parameter out.
            // Setting the same value again returns false.
            Assert.True(portrayal.UpdateContextParameter("SafetyContour", "10.0", out var changed));
            Assert.False(portrayal.UpdateContextParameter("SafetyContour", "10.0", out _));
            Assert.Equal("10.0", changed.DefaultValue);
        }

        [Fact]
        public void BuilderMakesFeaturesWithCatalogueAttributesAndPointGeometry()
        {
            var manager = new S101CatalogueManager(work);
            // The cell bytes come from the decoder tests, and a memory stream lets Decode read
            // them without a file.
            S101ENCDataSet ds = new S101Decoder().Decode(new MemoryStream(S101DecoderTests.EncodeCell()));

            S101ENCDataModel model = new S101ENCBuilder(ds, manager).CreateENC();

            Assert.Equal("Test cell", model.DatasetTitle);
            S101Feature buoy = Assert.Single(model.Features.Values);
            Assert.Equal("BuoyLateral", buoy.FeatureCatalogueCode);
            // The flattened attributes come out under their catalogue codes, in the order they
            // were added to the buoy feature.
            Assert.Equal(new[] { "buoyShape", "colour" }, buoy.AttributesFlattened.Select(a => a.FeatureCatalogueCode));
            GM_Point point = Assert.IsType<GM_Point>(buoy.SpatialAssoications.Single().Spatial);
            // Coordinates pass through float, so they are compared to four decimal places.
            Assert.Equal(-1.25f, point.X, 4);
            Assert.Equal(50.5f, point.Y, 4);
        }

        // The buoy (record 3) names the depth area (record 6), which comes after it in the cell.
        [Fact]
        public void BuilderKeepsAnAssociationToALaterFeature()
        {
            var manager = new S101CatalogueManager(work);
            // The association and role must exist in the catalogue for the builder to resolve the
            // codes that the dataset maps to them.
            manager.S101FeatureCatalouge.FeatureAssociations["StructureEquipment"] = new FC_FeatureAssociation { Code = "StructureEquipment" };
            manager.S101FeatureCatalouge.Roles["theStructure"] = new FC_Role { Code = "theStructure" };
            S101ENCDataSet ds = new S101Decoder().Decode(new MemoryStream(S101DecoderTests.EncodeCell(depthArea: true)));
            ds.FeatureAssociationCodes = new Dictionary<int, string> { [1] = "StructureEquipment" };
            ds.AssociationRoleCodes = new Dictionary<int, string> { [1] = "theStructure" };
            using (var e = new FieldAreaEncoder())
            {
                // The field names a feature record with id 6, the depth area, followed by
                // association code 1 and role code 1, which the two dictionaries above map to
                // StructureEquipment and theStructure. The using block disposes the encoder once
                // the FASC field has been built.
                e.AddB11((byte)RecordName.Feature); e.AddB14(6); e.AddB12(1); e.AddB12(1); e.AddB11(1);
                ds.FeaturesRecords[0].FeatureAssoicationFields.Add(new S101FeatureAssociationField(new S101FieldArea(e.ToField("FASC"))));
            }

            S101ENCDataModel model = new S101ENCBuilder(ds, manager).CreateENC();

            S101Feature buoy = model.Features.Values.Single(f => f.FeatureCatalogueCode == "BuoyLateral");
            // The buoy is built before the depth area it names, yet it still ends with exactly one
            // associated feature, the DepthArea.
            Assert.Equal("DepthArea", Assert.Single(buoy.AssociatedFeatures).S101Feature.FeatureCatalogueCode);
        }
    }
}
