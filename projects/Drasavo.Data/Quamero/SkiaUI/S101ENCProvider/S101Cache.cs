/*
 * Builds and caches one S-101 data model per chart cell. A model comes from a saved SENC file when
 * one loads, or else from the base dataset. The base dataset is decrypted with a permit key when a
 * permit applies, and its numbered updates are then applied in sequence. GetModel runs the Lua
 * processor over the model on every call, under a single lock, and saves the model when the
 * processor reports changes. Because Lua context-parameter changes are wired to Clear, cached
 * models are dropped and rebuilt after such a change. Features passed to Highlight are tracked so
 * ClearHighlightedFeatures can turn their presenter highlight flags off.
 */
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using Quamero.Data.S101;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Lua;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101Cache : S100Cache, IS101Cache
    {
        public S101Cache(string HW_ID, S100_DatabaseManager s100_DatabaseManager)
        {
            this.HW_ID = HW_ID;
            // This must run before the LuaProcessor is created, because S101CatalogueManager reads
            // through S100_DatabaseManager.
            Set_S100_DatabaseManager(s100_DatabaseManager);
            LuaProcessor = new LuaProcessor(S101CatalogueManager, false);
            // Any change to the Lua context parameters empties the cache, so the next GetModel
            // rebuilds each model.
            LuaProcessor.OnContextParametersChanged = Clear;
            s100_DatabaseManager.S101Cache = this;
            S100DataPermit = new S100DataPermit(Path.Combine(s100_DatabaseManager.S101CatalogueManager.WorkingFolder, "S100", "PERMIT.xml"));
        }

        HashSet<IFeature> highlightedFeatures = new HashSet<IFeature>();

        public override void Clear()
        {
            base.Clear();
            CacheEntries.Clear();
        }

        readonly object _lock = new object();
        private string HW_ID;

        public S101CatalogueManager S101CatalogueManager => S100_DatabaseManager.S101CatalogueManager;
        public LuaProcessor LuaProcessor { get; private set; }
        public S100DataPermit S100DataPermit { get; private set; }
        public IEnumerable<IFeature> HighlightedFeatures => highlightedFeatures;

        public void ClearHighlightedFeatures()
        {
            // Every tracked item is cast to S101Feature, which holds because Highlight only
            // accepts that type.
            foreach (var item in highlightedFeatures)
            {
                foreach (var shape in ((S101Feature)item).Shapes)
                {
                    // Only polygon, line and point-collection shapes have their flag reset; shapes
                    // of any other type keep their state.
                    if (shape is Polygon p)
                        p.Presenter.Highlight = false;
                    if (shape is Line l)
                        l.Presenter.Highlight = false;
                    if (shape is PointCollection pc)
                        pc.Presenter.Highlight = false;
                }
            }
            highlightedFeatures.Clear();
        }

        public void Highlight(S101Feature f)
        {
            highlightedFeatures.Add(f);
        }

        /// <summary>
        /// Returns the cached model for the cell, creating it on first use. Returns null when
        /// creation failed or the entry holds a model of another type.
        /// </summary>
        public override S101ENCDataModel GetModel(S101CellInfo cell, bool tryLoadFromSENC = true)
        {
            var entry = EnsureCacheEntry(cell);

            // Passing false discards any cached model, which forces a rebuild that skips the SENC
            // file and decodes the base dataset.
            if (!tryLoadFromSENC)
                entry.S100Cell = null;

            // The lock serialises both model creation and Lua processing, so two threads never
            // build or process the same entry at once.
            lock (_lock)
            {
                if (entry.S100Cell == null)
                {
                    entry.S100Cell = CreateModel(cell, tryLoadFromSENC);
                }

                if (entry.S100Cell is S101ENCDataModel m)
                {
                    // Lua processing runs on every call, not only after creation. The model is
                    // saved only when ProcessENC reports that it changed something.
                    if (LuaProcessor.ProcessENC(m, null))
                        LuaProcessor.SaveChanges(m);
                    return m;
                }
            }

            return null;
        }

        public int LoadedFeatureCount
        {
            get
            {
                int l = 0;
                // Entries with no model, or with a non-S-101 model, add nothing to the sum.
                foreach (var cell in CacheEntries.Values)
                {
                    if (cell.S100Cell is S101ENCDataModel m)
                    {
                        l += m.Features.Values.Count;
                    }
                }
                return l;
            }
        }

        public void LogUpdate(string ident, string msg, bool applied)
        {
            S100_DatabaseManager.LogUpdate(ident, msg, applied);
        }

        private S101ENCDataModel CreateModel(S101CellInfo cell, bool tryLoadFromSENC = true)
        {
            S101ENCDataModel e = null;
            try
            {
                var Usenc = false;

                S100_DatabaseReadWriter s100_DatabaseReadWriter = new S100_DatabaseReadWriter(S101CatalogueManager.WorkingFolder);

                // The SENC file is tried first. If TryLoad returns false, the code falls back to
                // the base dataset below.
                if (tryLoadFromSENC && File.Exists(cell.SencFileName))//try load senc
                {
                    e = new S101ENCDataModel(S101CatalogueManager.S101FeatureCatalouge);
                    Usenc = S100_DatabaseReadWriter.TryLoad(cell.SencFileName, e);
                }
                if (!Usenc)
                {
                    if (File.Exists(cell.BaseFileName))//try load dataset
                    {
                        S101ENCDataSet d;

                        var decoder = new S101Decoder();
                        // This opens the actual ENC chart file.
                        {
                            using (var buff = File.OpenRead(cell.BaseFileName))
                            {
                                var countryCode = S100DataPermit.ValidateUPN();
                                var permit = S100DataPermit.GetPermitFor(cell);
                                // The stream is decrypted only when the UPN validates and a permit
                                // exists for this cell. Otherwise the file is decoded as it is.
                                if (countryCode && permit != null)
                                {
                                    var dec = new S100Crypt(permit.EncryptedKey).Decrypt(buff) as Stream;
                                    d = decoder.Decode(dec);
                                }
                                else
                                {
                                    d = decoder.Decode(buff);
                                }
                            }
                        }


                        e = null;

                        LogUpdate(cell.Name, "Loaded Base Cell", true);

                        // load updates
                        bool updatesApplied = false;
                        if (cell.S100_DatasetDiscovery != null)
                        {
                            // updLast counts positions 1, 2, 3 and so on, and each update key must
                            // equal its position. With keys 1, 2, 4, 5, key 4 meets updLast 3 and
                            // is skipped, and key 5 then meets 4 and is skipped too. After a gap,
                            // every later update is therefore rejected.
                            int updLast = 0;
                            foreach (var index in cell.S100_DatasetDiscovery.Updates.Keys)
                            {
                                updLast += 1;
                                if (index != updLast)
                                {
                                    LogUpdate(cell.Name, "Update out of sequence", false);
                                    continue;
                                }

                                var item = cell.S100_DatasetDiscovery.Updates[index];
                                var path = S100_DatabaseManager.GetBaseFilePath(item);
                                // An update whose file is missing is passed over without a log
                                // entry.
                                if (File.Exists(path))
                                {
                                    var u = new S101Decoder().LoadFromFile(path);

                                    var lastApplied = cell.S100_DatasetDiscovery.UpdateNumber;
                                    if (d.ApplyUpdate(u))
                                    {
                                        // OK
                                        cell.S100_DatasetDiscovery.UpdateNumber = index;
                                        updatesApplied = true;
                                        LogUpdate(cell.Name, $"Update applied {index}", true);
                                    }
                                    else
                                    {
                                        // not OK
                                        LogUpdate(cell.Name, $"Failed to apply update {index}", false);
                                    }
                                }
                            }
                        }

                        e = new S101ENCBuilder(d, S101CatalogueManager).CreateENC();

                        // The database is saved only when at least one update was applied, which
                        // persists the new UpdateNumber.
                        if (updatesApplied)
                        {
                            S100_DatabaseManager.Save();
                        }
                    }
                }


                // The stored portrayal cache for the cell is loaded into a cache wrapping the
                // model.
                var p = new S101ENCPortrayalCache(e);
                S100_DatabaseReadWriter.TryLoad(cell.PortrayalCacheFileName, p);

                if (e != null)
                    e.S101Cell = cell;

            }
            catch (Exception ex)
            {
                // Any failure in loading, decrypting, decoding or building makes this method
                // return null.
                new ExceptionHandler(ex);
                e = null;
            }
            return e;
        }
    }
}
