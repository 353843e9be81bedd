/*
 * Curve association that keeps the GM_Curve itself and passes its Identifier, as a string, to the
 * base class as the spatial ID; TopologyIndicator is set separately.
 */
using Quamero.Data.S100;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public class S101SpatialAssociationCurve : S101SpatialAssociation
    {
        public GM_Curve Curve { get; }

        public TopologyIndicator TopologyIndicator { get; set; }

        public S101SpatialAssociationCurve(S101Feature parent, string spatialType, GM_Curve curve) 
            : base(parent, spatialType, curve.Identifier.ToString())
        {
            Curve = curve;
        }
    }
}
