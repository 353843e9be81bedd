namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// A KML style: its id (Name), an icon href, and the line and polygon colours (KML aabbggrr
    /// text) with the line width.
    /// </summary>
    public class PresenterStyle
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string LineColor { get; set; }
        public double LineWidth { get; set; } = 1.0;
        public string PolygonColor { get; set; }
    }
}
