namespace Drasavo.IO.SHP
{
    /// <summary>
    /// Enumeration of the different SHP Shape Types
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Values match the shape type codes and have gaps, so they are not consecutive.
        /// </summary>
        NullShape = 0,
        Point = 1,
        PolyLine = 3,
        Polygon = 5,
        MultiPoint = 8,
        PointZ = 11,
        PolyLineZ = 13,
        PolygonZ = 15,
        MultipointZ = 18,
        PointM = 21,
        PolyLineM = 23,
        PolygonM = 25,
        MultipointM = 28,
        MulitPatch = 31,

        /// <summary>
        /// Other names callers use: Arc is the older name of PolyLine; the others differ in case.
        /// </summary>
        Arc = PolyLine,
        Polyline = PolyLine,
        polygon = Polygon,
        Multipoint = MultiPoint
    }
}
