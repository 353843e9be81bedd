namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// The viewBox of an SVG symbol, in millimetres.
    /// </summary>
    public class ViewBox
    {
        public float x;
        public float y;
        public float width;
        public float height;
    }
}
