/*
 * Describes a cache of rendering results keyed by unsigned integers, with lookup, single and bulk
 * removal, counts, and a way to drop only the scale-dependent entries.
 */
using Quamero.GlobeViewer.GlobeView;
using System.Collections.Generic;

namespace Quamero.GlobeViewer
{
    public interface IRenderCache
    {
        void Add(uint key, GlobeView.RenderingResult rendering);
        void Remove(uint key);
        void Clear();
        void Remove(IEnumerable<uint> keys);
        bool Find(uint key, out RenderingResult result);
        int ReusableCount();
        int ScalableCount();
        void ClearScaleDependent();
    }
}
