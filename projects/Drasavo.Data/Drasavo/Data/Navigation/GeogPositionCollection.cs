using System.Collections.Generic;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// An ordered list of positions (the points of a NAVTEX area or line).
    /// </summary>
    public class GeogPositionCollection : List<GeogPosition>
    {
    }
}
