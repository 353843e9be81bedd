using System.IO;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// An SVG symbol of the portrayal catalogue, read from Symbols/&lt;FileName&gt; by LoadFromFile.
    /// Paths holds whatever a renderer builds from the SVG once, so it is built only the first time.
    /// </summary>
    public class Symbol : S100PortrayalItem
    {
        public Symbol(string xmlPath) : base(xmlPath) { }

        public Svg Svg { get; private set; }

        public object Paths { get; set; }

        public void LoadFromFile()
        {
            Svg = new Svg(Path.Combine(xmlPath, "Symbols", FileName));
        }
    }
}
