using System.Collections.Generic;

using Drasavo.IO.Spatial;

namespace Quamero.Data.View3D
{
    /// <summary>
    /// Common carrier for various 3d entity types
    /// </summary>
    public interface I3DFeatures
    {
        /// <summary>
        /// wraps a list of isolated soundings
        /// </summary>
        HashSet<GPoint3> SoundingSamples
        {
            // Sounding samples are kept in a set, so duplicates are held once.
            get;
        }

        /// <summary>
        /// 3d markers to place in the view
        /// </summary>
        HashSet<IMarker> Markers
        {
            // 3D markers to place in the view.
            get;
        }
    }
}
