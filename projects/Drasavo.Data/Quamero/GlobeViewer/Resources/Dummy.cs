namespace Quamero.GlobeViewer.Resources
{
    /// <summary>
    /// Marks the assembly that holds the embedded base-map shapefiles
    /// (Quamero.GlobeViewer.Resources.GSHHS_shp.* and WDBII_shp.*).
    /// </summary>
    public class Dummy
    {
    }
}
