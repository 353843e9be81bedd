namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Basic spatial buikder interface
    /// </summary>
    public interface ISpatialBuilder
    {
        /// <summary>
        /// Adding a new positional point to be built
        /// </summary>
        /// <param name="id">ID of content/geometry derived from file</param>
        /// <param name="location">GPoint at which object exists</param>
        void NewPoint(ulong id, GPoint location);

        /// <summary>
        /// Starting polyline or polygon geometry to be built
        /// </summary>
        /// <param name="type">The type of geometry to be built foe  example Polyline etc</param>
        /// <param name="id">Content/geometry feature ID</param>
        /// <param name="bounds">Spatial bounds of the geometry to  be built</param>
        /// <returns>True indicates indexing and id checking has been successful</returns>
        bool StartGeometry(SpatialType type, ulong id, GBounds bounds);

        /// <summary>
        /// Setting point count and line data object to be built in context
        /// of a polyline
        /// </summary>
        /// <param name="pointCount">Count of points in the geometry to be built</param>
        /// <param name="lineData">An instance of IGLineData</param>
        /// <returns>True indicates success</returns>
        bool SetLineData(int pointCount, IGLineData lineData);

        /// <summary>
        /// Adding a spatial point to be built in context of a polyline
        /// </summary>
        /// <param name="point">GPoint to be built</param>
        void AddLinePoint(GPoint point);

        /// <summary>
        /// Adding array of polyline geometry points to be built
        /// </summary>
        /// <param name="points">GPoints to be built</param>
        void AddLinePoints(GPoint[] points);

        /// <summary>
        /// Setting amount of lines that are part of the the polygon to be built.
        /// </summary>
        /// <param name="lineCount">Amount of lines to build for polygon</param>
        /// <returns>True indicates success</returns>
        bool SetPolygonData(int lineCount);

        /// <summary>
        /// Starting new line as part of the polygon being built
        /// </summary>
        /// <param name="index">Index of the polygon line from within the ordinal number of polygon lines</param>
        /// <param name="pointCount">Point count of the polygon line to be built</param>
        void StartPolygonLine(int index, int pointCount);

        /// <summary>
        /// Adding spatail point as part of the polygon line to be built
        /// </summary>
        /// <param name="point">GPoint to be built</param>
        void AddPolygonLinePoint(GPoint point);

        /// <summary>
        /// Add spatial points as part of the polygon line to be built
        /// </summary>
        /// <param name="points">GPoints to be built</param>
        void AddPolygonLinePoints(GPoint[] points);

        /// <summary>
        /// Instructin to build the polygon line has been completed
        /// </summary>
        void FinishPolygonLine();

        /// <summary>
        /// Content/geometry entry has been built.
        /// </summary>
        void FinishGeometry();
    }
}
