/*
 * Keeps the display bookkeeping for ENC features: the symbolisation shapes of each feature,
 * feature sets grouped by category and by kind of dependency, and features that share an
 * overloaded symbolisation id. Shape ids are also held in a shared render cache, so Remove and
 * Clear take a feature's shape FeatureIDs out of that cache before dropping the feature.
 * AddFeature starts a feature with an empty shape set that callers fill through
 * GetSymbolisationShapes, and FeatureAddedCount goes up in AddFeature and down in Remove.
 */
using Drasavo.Data.IHO;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class CellDisplayCache
    {
        public ConcurrentDictionary<string, HashSet<Feature>> categories { get; set; }
        public HashSet<Feature> depthDependent { get; set; }
        public HashSet<Feature> nationalTextFeatures { get; set; }
        public HashSet<Feature> dateDependentFeatures { get; set; }
        /// <summary>
        /// Keyed by symbolisation id; each set collects the features registered under that id
        /// through AddSymbolisationOverload. This one is a plain Dictionary, unlike featureShapes.
        /// </summary>
        public Dictionary<ulong, HashSet<Feature>> overloadedSymbolisations;

        /// <summary>
        /// A ConcurrentDictionary, while the shape sets inside it are ordinary HashSets.
        /// </summary>
        internal ConcurrentDictionary<Feature, HashSet<Shape>> featureShapes; // Mapping of feature to shape
        public Quamero.GlobeViewer.IRenderCache renderCache { get; set; } // Render cache is shared by all the cell attached to this CellDisplay
        public double lastScale { get; set; } // last S52 LookupTable has been created.

        public CellDisplayCache(Quamero.GlobeViewer.IRenderCache renderCache)
        {
            this.renderCache = renderCache;
            featureShapes = new ConcurrentDictionary<Feature, HashSet<Shape>>();
            categories = new ConcurrentDictionary<string, HashSet<Feature>>();
            depthDependent = new HashSet<Feature>();
            nationalTextFeatures = new HashSet<Feature>();
            dateDependentFeatures = new HashSet<Feature>();
            overloadedSymbolisations = new Dictionary<ulong, HashSet<Feature>>();
            lastScale = 0;
        }

        /// <summary>
        /// Empties every collection. When a render cache is present, it first removes each shape's
        /// FeatureID from that cache and then clears the cache entirely.
        /// </summary>
        public void Clear()
        {
            if (renderCache != null)
            {
                // Remove all the currently used id's in the RenderCache.                
                foreach (var map in featureShapes)
                {
                    foreach (var shp in map.Value)
                    {
                        renderCache.Remove(shp.FeatureID);
                    }

                }
                featureShapes.Clear();
                FeatureAddedCount = 0;
            }

            if (renderCache != null)
            {
                renderCache.Clear();
            }

            overloadedSymbolisations.Clear();
            categories.Clear();
            depthDependent.Clear();
            nationalTextFeatures.Clear();
            dateDependentFeatures.Clear();

        }
        // Number of features added.
        public int FeatureAddedCount { get; private set; }
        // Feature mapped means number of distinct ENC features mapped to visual symbolisation shape representation models.
        public int FeatureMapppedCount
        {
            // Counts the features currently held in featureShapes, one per key, however many times
            // AddFeature was called for it.
            get { return featureShapes.Count(); }
        }
        // Number of total shapes used to create output display shapes. Not accurate as radar shape building does not update this count only shape three building does.
        public int FeatureShapeCount
        {
            get
            {
                int cnt = 0;
                foreach (var map in featureShapes.Values)
                {
                    cnt += map.Count;
                }
                return cnt;
            }
        }

        /// <summary>
        /// Replaces any shape set already held for f with a new empty one, and counts every call.
        /// </summary>
        public void AddFeature(Feature f)
        {
            featureShapes[f] = new HashSet<Shape>();
            FeatureAddedCount++;
        }


        /// <summary>
        /// Returns the live set, so shapes added to it are seen later by Remove and Clear; returns
        /// null for a feature never added or already removed.
        /// </summary>
        public HashSet<Shape> GetSymbolisationShapes(Feature f)
        {
            HashSet<Shape> value = null;
            featureShapes.TryGetValue(f, out value);
            return value;
        }

        /// <summary>
        /// Creates the set for id on first use; adding the same feature twice leaves one entry.
        /// </summary>
        public void AddSymbolisationOverload(ulong id, Feature f)
        {
            HashSet<Feature> features;
            if (!overloadedSymbolisations.TryGetValue(id, out features))
            {
                features = new HashSet<Feature>();
                overloadedSymbolisations[id] = features;
            }
            features.Add(f);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when id has no overloads.
        /// </summary>
        public IEnumerable<Feature> SymbolisationOverloads(ulong id)
        {
            HashSet<Feature> value;
            if (!overloadedSymbolisations.TryGetValue(id, out value))
            {
                value = null;
            }
            return value;
        }


        public void Remove(Feature f)
        {

            if (featureShapes.ContainsKey(f))
            {
                // Remove the id's from the rendercache too.
                if (renderCache!=null)
                {
                    foreach (var shp in featureShapes[f])
                    {
                        renderCache.Remove(shp.FeatureID);
                    }
                }
                // TryRemove is tried up to five times; the count drops only on the attempt that
                // actually removes f, and stays as it is if all five fail, for example when
                // another thread removed f first.
                for (int i = 0; i < 5; i++)
                {
                    if (featureShapes.TryRemove(f, out var result))
                    {
                        FeatureAddedCount--;
                        break;
                    }
                }


            }
        
        }

    }
}
