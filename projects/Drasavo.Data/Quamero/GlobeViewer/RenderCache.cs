/*
 * Caches rendering results in two concurrent dictionaries, split by whether each result is scale
 * dependent, so a zoom can discard only the scale-dependent half through ClearScaleDependent. Add
 * chooses the dictionary from the result's flag. Remove and Find consult both dictionaries, and
 * Find tries the reusable one first.
 */
using Quamero.GlobeViewer.GlobeView;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.GlobeViewer
{
    /// <summary>
    /// Implementaion of render cache
    /// </summary>
    public class RenderCache:IRenderCache
    {
        /// <summary>
        /// Hold all the non scale dependent cache
        /// </summary>
        ConcurrentDictionary<UInt32, GlobeView.RenderingResult> reusable;
        /// <summary>
        /// Hold all the cache that is scale itnernsive
        /// </summary>
        ConcurrentDictionary<UInt32, GlobeView.RenderingResult> scaleDependent;

        public RenderCache()
        {
            reusable = new ConcurrentDictionary<UInt32, GlobeView.RenderingResult>();
            scaleDependent = new ConcurrentDictionary<UInt32, GlobeView.RenderingResult>();
        }

        public void Add(UInt32 key, GlobeView.RenderingResult rendering)
        {
            if (rendering.IsScaleDependent)
            {
                // The indexer overwrites any entry with the same key in this dictionary only. A
                // key first stored as reusable and later as scale dependent therefore lives in
                // both, and Find returns the reusable one.
                scaleDependent[key] = rendering;
                return;
            }
            else
            {
                reusable[key] = rendering;
                return;
            }
        }

        public void Clear()
        {
            reusable.Clear();
            scaleDependent.Clear();
        }

        public void ClearScaleDependent()
        {
            scaleDependent.Clear();
        }

        public void Remove(UInt32 key)
        {
            RenderingResult _removed;
            // Removal is tried in both dictionaries because the caller does not say which kind of
            // result the key held, and a missing key is simply ignored.
            reusable.TryRemove(key,out _removed);
            scaleDependent.TryRemove(key, out _removed);
        }

        public void Remove(IEnumerable<UInt32> keys)
        {
            RenderingResult _removed;
            foreach(uint value in keys)
            {
                reusable.TryRemove(value, out _removed);
                scaleDependent.TryRemove(value, out _removed);
            }
        }

        public bool Find(UInt32 key, out GlobeView.RenderingResult result)
        {
            if (reusable.TryGetValue(key, out result))
            {
                return true;
            }

            if (scaleDependent.TryGetValue(key, out result))
            {
                return true;
            }

            // On a miss, result is set to null and false is returned.
            result = null;
            return false;
        }

        public int ReusableCount()
        {
            return reusable.Count();
        }

        public int ScalableCount()
        {
            return scaleDependent.Count();
        }

    }
}
