/*
 * Point association holding a GM_Point. One constructor links it to a parent feature and takes the
 * spatial ID from the point's Identifier; the other stores only the point and leaves the base
 * fields unset.
 */
using Quamero.Data.S100;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public class S101SpatialAssoicationPoint : S101SpatialAssociation
    {
        public GM_Point Point { get; }
        
        public S101SpatialAssoicationPoint(GM_Point point)
        {
            Point = point;
        }

        public S101SpatialAssoicationPoint(S101Feature parent, string spatialType, GM_Point pt) 
            : base(parent, spatialType, pt.Identifier.ToString())
        {
            Point = pt;
        }
    }
}
