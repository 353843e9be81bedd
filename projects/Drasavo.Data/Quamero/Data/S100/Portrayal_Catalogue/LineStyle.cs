using System.Collections.Generic;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A complex line style, read from LineStyles/&lt;FileName&gt; by LoadFromFile: the interval
    /// length, the stroke, the dashes and the symbols placed along the line.
    /// </summary>
    public class LineStyle : S100PortrayalItem
    {
        public LineStyle(string xmlPath) : base(xmlPath) { }

        public float IntervalLength { get; private set; }
        public Stroke Stroke { get; private set; } = new Stroke();
        public List<SymbolReference> SymbolReferences { get; private set; } = new List<SymbolReference>();
        public List<Dash> Dashes { get; private set; } = new List<Dash>();

        public void LoadFromFile()
        {
            S100LineStyleReader reader = new S100LineStyleReader(xmlPath, FileName);
            IntervalLength = reader.IntervalLength;
            Stroke = reader.Stroke;
            SymbolReferences = reader.SymbolReferences;
            Dashes = reader.Dashes;
        }
    }
}
