/*
 * Composite-curve association holding the GM_CompositeCurve directly; the base class receives the
 * curve's Identifier as a string, which the lazy Spatial lookup uses as its key.
 */
using Quamero.Data.S100;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public class S101SpatialAssoicationCompositeCurve : S101SpatialAssociation
    {
        public GM_CompositeCurve CompositeCurve { get; }

        public S101SpatialAssoicationCompositeCurve(S101Feature parent, string spatialType, GM_CompositeCurve compositeCurve) 
            : base(parent, spatialType, compositeCurve.Identifier.ToString())
        {
            CompositeCurve = compositeCurve;
        }
    }
}
