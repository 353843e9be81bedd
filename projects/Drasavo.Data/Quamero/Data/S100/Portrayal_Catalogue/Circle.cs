namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// An SVG circle of a symbol.
    /// </summary>
    public class Circle
    {
        public float cx;
        public float cy;
        public float r;
        public string Class;
        public float FillOpacity;
        public float StrokeWidth;
    }
}
