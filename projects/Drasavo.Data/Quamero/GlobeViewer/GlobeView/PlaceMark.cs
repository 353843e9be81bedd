namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// One KML Placemark as KmlFileReader reads it: its name, description text and the
    /// coordinates of its geometry (X longitude, Y latitude). GeometryType is the KML element
    /// the coordinates came from: "Point", "LineString" or "Polygon" (outer ring only).
    /// </summary>
    public class PlaceMark
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string GeometryType { get; set; }

        public KMLPointCollection Points { get; set; }
    }
}
