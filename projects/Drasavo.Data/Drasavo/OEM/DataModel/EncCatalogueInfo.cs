/*
 * Catalogue entry for one ENC cell, holding its names, bounding coordinates and perimeter points.
 */
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;

namespace Drasavo.OEM.DataModel
{
    public class EncCatalogueInfo
    {
        public string Title { get; set; }
        public string ShortName { get; set; }
        public double NLat { get; set; }
        public double SLat { get; set; }
        public double WLong { get; set; }
        public double ELong { get; set; }

        public GPoint[] Perimeter;

        public GBounds Bounds
        {
            // Built afresh on each read from the west, south, east and north values, so it always
            // matches the current coordinates.
            get { return new GBounds(WLong, SLat, ELong, NLat); }
        }
    }
}
