/*
 * Plain settable data holder that pairs a named fix with its point, Quaility, description,
 * position lines and COG and SOG values, without behaviour.
 */
using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    public class FixCandidate
    {
        public string FixName { get; set; }

        public GPoint Point { get; set; }
        
        public FixQuality Quaility { get; set; }
        
        public string Description { get; set; }
        
        public List<PositionLine> Lines { get; set; }

        public double COG { get; set; }

        public double SOG { get; set; }
    }
}
