namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Extra data a spatial builder may receive with a polyline (ISpatialBuilder.SetLineData); the
    /// loaders pass none.
    /// </summary>
    public interface IGLineData
    {
    }
}
