/*
 * Multipoint association that keeps the GM_MultiPoint, exposed as Points, and passes its
 * Identifier as a string to the base class as the spatial ID.
 */
using Quamero.Data.S100;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public class S101SpatialAssoicationMultiPoint : S101SpatialAssociation
    {
        public GM_MultiPoint Points { get; }
        
        public S101SpatialAssoicationMultiPoint(S101Feature parent, string spatialType, GM_MultiPoint pt) 
            : base(parent, spatialType, pt.Identifier.ToString())
        {
            Points = pt;
        }
    }
}
