/*
 * Produces drawing instructions for S-124 and S-421 datasets by saving each dataset as XML in its
 * product folder under the database manager's working folder. The product's portrayal XSLT then
 * transforms that file into PortrayalCache, and the result is decoded. The transform reads and
 * writes files by path, so the input must be saved before the transform runs and the result must
 * exist before decoding. Failures are handed to ExceptionHandler and the method returns null.
 */
namespace Quamero.Data.S100;

public class S100XSLRulesProcessor
{
    private S100_DatabaseManager s100_DatabaseManager;

    public S100XSLRulesProcessor(S100_DatabaseManager s100_DatabaseManager)
    {
        this.s100_DatabaseManager = s100_DatabaseManager;
    }

    public S100_DrawingInstructionsDataSet GetS124Portrayal(S124.S124DataSet ds, string name)
    {
        var strResultXML = string.Empty;
        var inputXMLPath = string.Empty;
        S100_DrawingInstructionsDataSet di = null;
        try
        {
            var inputDoc = ds.CreateXMLDoc();
            var s124Folder = s100_DatabaseManager.WorkingFolder + @"\S100\S-124";
            var folder = System.IO.Path.Combine(s124Folder, "PortrayalCache");
            if (!System.IO.Directory.Exists(folder)) { System.IO.Directory.CreateDirectory(folder); }
            // For name abc this writes S-124/abc_DataSet.xml and reads back
            // S-124/PortrayalCache/abc_DrawingInstructions.xml; the S-421 method adds a route_
            // prefix to both names.
            strResultXML = System.IO.Path.Combine(folder, name + "_DrawingInstructions.xml");
            inputXMLPath = System.IO.Path.Combine(s124Folder, name + "_DataSet.xml");
            inputDoc.Save(inputXMLPath);
            RunTransformation(s124Folder, strResultXML, inputXMLPath);
            var decoder = new S100_DrawingInstructionsDataSetDecoder();
            di = decoder.Decode(strResultXML);
        }
        catch (System.Exception e)
        {
            new Drasavo.Data.General.ExceptionHandler(e);
        }
        return di;
    }

    public S100_DrawingInstructionsDataSet GetS421Portryal(S421.S421DataSet ds, string name)
    {
        string strResultXML = string.Empty;
        try
        {
            var inputDoc = ds.CreateXMLDoc();
            var s421Folder = s100_DatabaseManager.WorkingFolder + @"\S100\S-421";
            var folder = System.IO.Path.Combine(s421Folder, "PortrayalCache");
            if (!System.IO.Directory.Exists(folder)) { System.IO.Directory.CreateDirectory(folder); }
            strResultXML = System.IO.Path.Combine(folder, "route_" + name + "_DrawingInstructions.xml");
            var inputXMLPath = System.IO.Path.Combine(s421Folder, "route_" + name + "_DataSet.xml");
            inputDoc.Save(inputXMLPath);
            RunTransformationS421(s421Folder, strResultXML, inputXMLPath);
        }
        catch (System.Exception e)
        {
            new Drasavo.Data.General.ExceptionHandler(e);
            return null;
        }
        // Decoding runs outside the try block and is reached only when the transform succeeded;
        // any failure above returns null, as the S-124 path does.
        var decoder = new S100_DrawingInstructionsDataSetDecoder();
        // An exception thrown by Decode here is not caught and reaches the caller.
        return decoder.Decode(strResultXML);
    }

    public static void RunTransformation(string workingFolder, string strResultXML, string inputXMLPath)
    {
        var xsltPath = System.IO.Path.Combine(
            workingFolder + @"\PortrayalCatalogue\Rules\",
            "main.xsl"
        );
        // When main.xsl is absent nothing is written, and the caller's decode then depends on
        // whatever file, if any, is already at the result path.
        if (System.IO.File.Exists(xsltPath))
        {
            var xslt = new System.Xml.Xsl.XslCompiledTransform();
            // Enables the XSLT document() function and keeps embedded script disabled; the URL
            // resolver lets the stylesheet pull in imports and includes relative to its path.
            var settings = new System.Xml.Xsl.XsltSettings(true, false);
            var xmlResolver = new System.Xml.XmlUrlResolver();
            xslt.Load(xsltPath, settings, xmlResolver);
            xslt.Transform(inputXMLPath, strResultXML);
        }
    }

    public static void RunTransformationS421(string workingFolder, string strResultXML, string inputXMLPath)
    {
        var xslPath = System.IO.Path.Combine(
            workingFolder + @"\PortrayalCatalogue\Rules\",
            "main_Simplified.xsl"
        );
        // There is no existence check here: a missing main_Simplified.xsl makes Load throw, which
        // GetS421Portryal catches and turns into null.
        var xslt = new System.Xml.Xsl.XslCompiledTransform();
        var settings = new System.Xml.Xsl.XsltSettings(true, false);
        var xmlResolver = new System.Xml.XmlUrlResolver();
        xslt.Load(xslPath, settings, xmlResolver);
        xslt.Transform(inputXMLPath, strResultXML);
    }
}
