namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// An SVG path of a symbol: its path data and the class naming its colour tokens.
    /// </summary>
    public class SymbolPath
    {
        public string d;
        public string Class;
        public string FillRule;
        public float FillOpacity;
        public float StrokeWidth;
    }
}
