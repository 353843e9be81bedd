namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// An SVG rect of a symbol; its class names the layout box ("symbolBox layout", "svgBox
    /// layout") or the colour tokens it is drawn with.
    /// </summary>
    public class Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;
        public string Class;
        public float FillOpacity;
        public float StrokeWidth;
    }
}
