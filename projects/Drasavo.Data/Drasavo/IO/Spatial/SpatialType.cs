namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Simple spatial types
    /// </summary>
    public enum SpatialType
    {
        /// <summary>
        /// A point: Zero dimension.
        /// </summary>
        Point = 0x00,

        /// <summary>
        /// A polyline: One dimensional.
        /// </summary>
        PolyLine = 0x10,

        /// <summary>
        /// Piecewise Bezier Curve: One dimensional (not implemented yet).
        /// </summary>
        PiecewiseBezier = 0x11,

        /// <summary>
        /// Uniform B-Spline: One dimensional (not implemented yet).
        /// </summary>
        UniformBSpline = 0x12,

        /// <summary>
        /// NURB (Non Uniform Rational B-Splines): One dimensional (not implemented yet).
        /// </summary>
        NURB = 0x13,

        /// <summary>
        /// A polygon: Two dimensional.
        /// First split up polygons into triangles.
        /// </summary>
        Polygon = 0x20,

        /// <summary>
        /// An area: Two dimensional.
        /// Triangulated polygons.
        /// </summary>
        Area = 0x21
    }
}
