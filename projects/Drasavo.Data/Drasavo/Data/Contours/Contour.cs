using System.Collections.Generic;

namespace Drasavo.Data.Contours
{
    /// <summary>
    /// One contour line: its edge crossings in order along the line. A closed contour ends on the
    /// crossing it started from.
    /// </summary>
    public class Contour
    {
        public List<Crossing> Crossings { get; } = new List<Crossing>();
    }
}
