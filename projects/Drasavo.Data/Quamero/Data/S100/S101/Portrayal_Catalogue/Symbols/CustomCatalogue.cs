using System.Collections.Generic;
using System.IO;
using Quamero.Data.S100.Portrayal_Catalogue;

namespace Quamero.Data.S100.S101.Portrayal_Catalogue.Symbols
{
    /// <summary>
    /// Symbols, area fills and line styles added to the S-101 portrayal beside the official
    /// catalogue: a portrayal catalogue of their own in &lt;installation&gt;/CustomCatalogue. Without
    /// that folder all three are empty.
    /// </summary>
    public class CustomCatalogue
    {
        public CustomCatalogue(string installationPath)
        {
            string folder = Path.Combine(installationPath, "CustomCatalogue");
            if (Directory.Exists(folder))
            {
                S100PortrayalCatalogue catalogue = new S100PortrayalCatalogue(folder);
                Symbols = catalogue.Symbols;
                AreaFills = catalogue.AreaFills;
                LineStyles = catalogue.LineStyles;
            }
        }

        public Dictionary<string, Symbol> Symbols { get; private set; } = new Dictionary<string, Symbol>();
        public Dictionary<string, AreaFill> AreaFills { get; private set; } = new Dictionary<string, AreaFill>();
        public Dictionary<string, LineStyle> LineStyles { get; private set; } = new Dictionary<string, LineStyle>();
    }
}
