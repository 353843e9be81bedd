/*
 * Each test builds its own S101CatalogueTests fixture for a working folder holding an S-101
 * catalogue, builds an ENC model from S101DecoderTests.EncodeCell through S101Decoder and
 * S101ENCBuilder, and disposes the fixture in finally so it is released even when an assertion
 * fails. The first test adds a Lua rule file to the portrayal catalogue, runs ProcessENC and reads
 * back the drawing instructions and the observed-parameter index. The second test drives
 * ParameterChanged twice on one parameter ID and checks which value the processor keeps.
 */
using System.IO;
using System.Linq;
using Drasavo.Data.Tests.Part016;
using Quamero.Data.S100.Portrayal_Catalogue;
using Quamero.Data.S101;
using Quamero.Lua;
using Xunit;

namespace Drasavo.Data.Tests.Part009
{
    /// <summary>
    /// Runs a top-level Lua portrayal rule (on NLua) over the features of the encoded S-101 test
    /// cell: the rule reads each feature's code through the host callbacks and emits its drawing
    /// instructions.
    /// </summary>
    public class LuaProcessorTests
    {
        /// <summary>
        /// The functions are Lua globals while context is local to the chunk.
        /// PortrayalInitializeContextParameters copies each parameter's Value into context under
        /// its Name. PortrayalMain then passes three values to HostPortrayalEmit for every feature
        /// ID: the ID, one instruction string whose parts are separated by ';', and an
        /// observed-parameter string built from context['SafetyContour'].
        /// </summary>
        const string Rule =
            "local context = {}\n" +
            "function GetUnknownAttributeString() return 'UNKNOWN' end\n" +
            "function PortrayalCreateContextParameter(name, type, value) return { Name = name, Type = type, Value = value } end\n" +
            "function PortrayalInitializeContextParameters(params) for i, p in ipairs(params) do context[p.Name] = p.Value end end\n" +
            "function PortrayalMain(featureIDs)\n" +
            "  for i, id in ipairs(featureIDs) do\n" +
            "    HostPortrayalEmit(id, 'ViewingGroup:27010;PointInstruction:' .. HostFeatureGetCode(id), 'SafetyContour:' .. context['SafetyContour'])\n" +
            "  end\n" +
            "end\n";

        [Fact]
        public void ProcessENCEmitsDrawingInstructionsAndObservedParameters()
        {
            var setup = new S101CatalogueTests();
            try
            {
                string folder = Path.Combine(setup.work, "S100", "S-101", "PortrayalCatalogue");
                string catalogue = File.ReadAllText(Path.Combine(folder, "portrayal_catalogue.xml"));
                // string.Replace puts a rules element, holding one TopLevelTemplate ruleFile that
                // names main.lua, in place of the closing portrayalCatalog tag. The catalogue file
                // is written back before the manager below reads the folder.
                File.WriteAllText(Path.Combine(folder, "portrayal_catalogue.xml"), catalogue.Replace("</portrayalCatalog>",
                    "<rules><ruleFile id='main'><description><name>main</name></description><fileName>main.lua</fileName><ruleType>TopLevelTemplate</ruleType></ruleFile></rules></portrayalCatalog>"));
                // The Rules subfolder must already exist in the fixture's layout, otherwise
                // File.WriteAllText throws DirectoryNotFoundException.
                File.WriteAllText(Path.Combine(folder, "Rules", "main.lua"), Rule);

                var manager = new S101CatalogueManager(setup.work);
                S101ENCDataSet ds = new S101Decoder().Decode(new MemoryStream(S101DecoderTests.EncodeCell()));
                S101ENCDataModel enc = new S101ENCBuilder(ds, manager).CreateENC();
                // The cell record's name is what the second test uses as the LoadedENCs key.
                enc.S101Cell = new S101CellInfo(null, "101TEST0001.000");

                Assert.True(new LuaProcessor(manager).ProcessENC(enc));

                S101Feature buoy = enc.Features.Values.Single();
                // The rule emitted 'ViewingGroup:27010;PointInstruction:BuoyLateral', which
                // arrives here split at ';' into two entries. So HostFeatureGetCode returned
                // BuoyLateral for the single buoy.
                Assert.Equal(new[] { "ViewingGroup:27010", "PointInstruction:BuoyLateral" }, buoy.DrawingInstructions);
                // ObservedParameters is keyed by the emitted parameter string and lists the IDs of
                // the features that emitted it. The key ends in 30.0, so that is the SafetyContour
                // value the rule's context held.
                Assert.Equal(new[] { buoy.ID }, enc.ObservedParameters["SafetyContour:30.0"]);
            }
            finally
            {
                setup.Dispose();
            }
        }

        [Fact]
        public void SecondParameterChangeIsKept()
        {
            var setup = new S101CatalogueTests();
            try
            {
                var manager = new S101CatalogueManager(setup.work);
                S101ENCDataModel enc = new S101ENCBuilder(new S101Decoder().Decode(new MemoryStream(S101DecoderTests.EncodeCell())), manager).CreateENC();
                enc.S101Cell = new S101CellInfo(null, "101TEST0001.000");
                var processor = new LuaProcessor(manager);
                // The ENC is registered under its cell name before any parameter change is made.
                processor.LoadedENCs[enc.S101Cell.Name] = enc;

                processor.ParameterChanged(new Parameter { ID = "SafetyContour", Type = "Double", DefaultValue = "20.0" });
                processor.ParameterChanged(new Parameter { ID = "SafetyContour", Type = "Double", DefaultValue = "10.0" });

                // Single throws if two SafetyContour entries exist, so this checks that the 10.0
                // change replaced the 20.0 entry rather than adding a second one.
                Assert.Equal("10.0", processor.ContextParameters.Single(p => p.Name == "SafetyContour").Value);
            }
            finally
            {
                setup.Dispose();
            }
        }
    }
}
