using Drasavo.Data.Navigation;
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public class RoutingOption
    {
        public RoutingOption()
        {
            // Points starts empty rather than null, so callers can add start and end points
            // without a null check.
            Points = new HashSet<GeogPosition>();
        }
        public string Identifier { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>
        /// This HashSet contains Start and End Points of a Route Control
        /// </summary>
        public HashSet<GeogPosition> Points { get; set; }
    }
}
