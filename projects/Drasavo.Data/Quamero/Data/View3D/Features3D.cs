using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;
using Drasavo.Data.IHO;
using Drasavo.Data.General;

namespace Quamero.Data.View3D
{
    /// <summary>
    /// represents the 3D object that draws 3D cells in the 3D view. The features are broken out seperately by type so that they don't block each other when there are multiple threads accessing them
    /// </summary>
    public class Features3D : I3DFeatures
    {
        /// <summary>
        /// samples of soundings as measured from a multibeam echosounder
        /// </summary>
        public HashSet<GPoint3> SoundingSamples { get; } = new HashSet<GPoint3>();

        /// <summary>
        /// A hash set, so adding the same marker object twice keeps one entry.
        /// </summary>
        public HashSet<IMarker> Markers { get; } = new HashSet<IMarker>();
    }
}
