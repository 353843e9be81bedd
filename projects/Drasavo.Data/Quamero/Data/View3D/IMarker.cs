using Drasavo.IO.Spatial;

namespace Quamero.Data.View3D
{
    /// <summary>
    /// Represnts a basic 3d marker to be placed at a MBS node
    /// </summary>
    public interface IMarker
    {
        /// <summary>
        /// Marker geopostion
        /// </summary>
        GPoint GPoint
        {
            // Position where the marker is placed.
            get;
        }

        /// <summary>
        /// Marker name
        /// </summary>
        string Name
        {
            // Name of the marker.
            get;
        }

        /// <summary>
        /// Marker type
        /// </summary>
        MarkerType Type
        {
            // Kind of marker to draw.
            get;
        }
    }
}
