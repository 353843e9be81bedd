/*
 * Holds editor settings whose defaults enable automatic cell loading and cell naming.
 */
using Drasavo.IO.Spatial;

namespace Drasavo.UI.Components
{
    public class EditorConfiguration
    {
        public bool AutoLoadCells { get; set; } = true;
        public bool CanSetCellName { get; set; } = true;
        /// <summary>
        /// The default corners span the whole -180 to 180 by 90 to -90 range.
        /// </summary>
        public GPoint ViewTopLeft { get; set; } = new GPoint(-180, 90);
        public GPoint ViewBottomRight { get; set; } = new GPoint(180, -90);
    }
}
