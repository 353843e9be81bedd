/*
 * Pairs an update type with a user-defined cell feature; the constructor sets both, and both stay
 * writable afterwards.
 */
using Quamero.Data.S100;

namespace Drasavo.UI.Components
{
    public class ENCManualUpdate
    {
        public ENCManualUpdate(ENCManualUpdateType updateType, UserDefinedCellFeature feature)
        {
            this.UpdateType = updateType;
            this.Feature = feature;
        }

        public ENCManualUpdateType UpdateType { get; set; }
        public UserDefinedCellFeature Feature { get; set; }
    }
}
