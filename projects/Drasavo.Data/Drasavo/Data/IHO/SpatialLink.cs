/*
 * Ties a feature to one spatial with its direction, mask flag and usage. The constructor copies
 * the spatial's Identifier into spatialID, so a null spatial throws NullReferenceException there,
 * and IHOModelLinker looks spatials up by that spatialID.
 */
using Quamero.Data.IHO;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Represents a link between spatial and a feature
    /// </summary>
    public struct SpatialLink
    {

        public Spatial spatial;
        public bool isForward;
        public bool isMasked;
        public UsageIndicator usage;
        public ulong spatialID;


        public SpatialLink(Spatial spatial, bool isForward, bool isMasked, UsageIndicator usage)
        {
            this.spatial = spatial;
            this.isForward = isForward;
            this.isMasked = isMasked;
            this.usage = usage;
            this.spatialID = spatial.Identifier;
        }


        public override string ToString()
        {
            return string.Format("To {0} - {1}/{2}/{3}", spatial.Identifier, isForward ? "forward" : "reversed", isMasked ? "masked" : "visible", usage);
        }
    }
}
