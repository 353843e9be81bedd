/*
 * Maps a feature identifier to its underlying feature identifiers through a try-get style lookup.
 */
using System.Collections.Generic;

namespace Quamero.Data.IHO.Model
{
    public interface ICellStaticData 
    {
        bool UnderlyingFeatures(ulong featureID, out ulong[] output);
        void AddUnderlyingFeatures(ulong featureID, IEnumerable<ulong> underlying);
    }
}
