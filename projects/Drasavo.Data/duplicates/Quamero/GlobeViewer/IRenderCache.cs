/*
 * Declares cache maintenance: clearing everything or only scale-dependent entries, removing
 * entries by uint id, and reporting two counts.
 */
using System.Collections.Generic;

namespace Quamero.GlobeViewer
{
    public interface IRenderCache
    {
        void Clear();

        void ClearScaleDependent();

        void Remove(uint id);

        void Remove(IEnumerable<uint> ids);

        int ReusableCount();

        int ScalableCount();
    }
}
