namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A pattern fill, read from AreaFills/&lt;FileName&gt; by LoadFromFile: the symbol and the two
    /// vectors it repeats along.
    /// </summary>
    public class AreaFill : S100PortrayalItem
    {
        public AreaFill(string xmlPath) : base(xmlPath) { }

        public SymbolFill SymbolFill { get; private set; }

        public void LoadFromFile()
        {
            SymbolFill = new S100AreaFillReader(xmlPath, FileName).SymbolFill;
        }
    }
}
