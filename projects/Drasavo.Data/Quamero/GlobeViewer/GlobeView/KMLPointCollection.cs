using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// The coordinates of one KML geometry (X longitude, Y latitude). ToString gives the KML
    /// coordinates text: "lon,lat" tuples separated by spaces.
    /// </summary>
    public class KMLPointCollection : List<Drasavo.Data.Point>
    {
        public override string ToString()
        {
            return string.Join(" ", this.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
