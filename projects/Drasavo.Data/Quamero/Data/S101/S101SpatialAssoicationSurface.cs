/*
 * Surface association that keeps the GM_Surface and hands its Identifier, as a string, to the base
 * class as the spatial ID.
 */
using Quamero.Data.S100;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public class S101SpatialAssoicationSurface : S101SpatialAssociation
    {
        public GM_Surface Surface { get; }

        public S101SpatialAssoicationSurface(S101Feature parent, string spatialType, GM_Surface gM_Surface) 
            : base(parent, spatialType, gM_Surface.Identifier.ToString())
        {
            Surface = gM_Surface;
        }
    }
}
