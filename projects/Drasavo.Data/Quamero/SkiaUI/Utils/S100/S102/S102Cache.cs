/*
 * Keeps process-wide caches of decoded S102 images, bathymetric surfaces and per-cell caches. For
 * an image request it decides whether the image can be served from memory, must be read from disk,
 * is stale because display settings changed, or is missing. Load and LoadWla look up the image,
 * globally or in the cell's cache keyed by base path, and then run the same state decision. The
 * Clear methods remove images by key substring, both here and in every cell cache. The path
 * helpers read S100AppSettings, which must be assigned before they are called. A capacity-bounded
 * dictionary with first-in-first-out eviction is also defined here.
 */
using Drasavo.Data.General;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.Data.S102;
using Quamero.SkiaUI.Utils.S100.S102;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public static class S102Cache
    {
        /// <summary>
        /// Keys are image file paths; the Clear methods pick entries by substrings such as "_nogo"
        /// in those keys.
        /// </summary>
        public static ConcurrentDictionary<string, SKImage> S102Images { get; set; } = new ConcurrentDictionary<string, SKImage>();
        /// <summary>
        /// Keyed by cell base file name; ClearCellCache only removes images for cells that are
        /// found here.
        /// </summary>
        public static ConcurrentDictionary<string, BathymetricSurface> BathymetrySurfaces { get; set; } = new ConcurrentDictionary<string, BathymetricSurface>();
        public static ConcurrentDictionary<string, S102CellCache> CellCaches { get; set; } = new ConcurrentDictionary<string, S102CellCache>();

        /// <summary>
        /// Fills meta.Image from the global image map, or null on a miss, and sets meta.State;
        /// returns the same instance it was given.
        /// </summary>
        public static S102ImageMeta Load(S102ImageMeta meta, S102CellInfo cell, S102DisplaySettings settings)
        {
            S102Images.TryGetValue(meta.FilePath, out var img);
            meta.Image = img;
            ProcessImageMeta(meta, cell, settings);
            return meta;
        }

        /// <summary>
        /// Same as Load, but the image comes from the per-cell cache for cell.BasePath, which is
        /// created empty if it is absent.
        /// </summary>
        public static S102ImageMeta LoadWla(S102ImageMeta meta, S102CellInfo cell, S102DisplaySettings settings)
        {
            var CellCache = GetCellCache(cell.BasePath);
            CellCache.ImagesByTimeStamp.TryGetValue(meta.FilePath, out var img);
            meta.Image = img;
            ProcessImageMeta(meta, cell, settings);
            return meta;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: image already set, then saved
        /// settings that differ from the current ones, then a file at meta.FilePath, else
        /// NOT_FOUND. Because the settings check comes before the disk check, a file on disk is
        /// reported as SETTINGS_CHANGED rather than LOAD_FROM_DISK when the saved settings differ.
        /// </summary>
        private static void ProcessImageMeta(S102ImageMeta meta, S102CellInfo cell, S102DisplaySettings settings)
        {
            if (meta.Image != null)
            {
                meta.State = RequestState.LOADED_FROM_CACHE;
                return;
            }

            // A null result skips the comparison, so the request falls through to the disk check.
            var settingsExists = S102DisplaySettings.LoadFromFile(cell.DisplaySettingsFilePath);
            if (settingsExists != null && !settings.Equals(settingsExists))
            {
                meta.State = RequestState.SETTINGS_CHANGED;
                return;
            }

            var pathExists = File.Exists(meta.FilePath);
            if (pathExists)
            {
                meta.State = RequestState.LOAD_FROM_DISK;
                return;
            }

            meta.State = RequestState.NOT_FOUND;
        }

        /// <summary>
        /// Returns null when the file is absent, when decoding yields null, or when reading or
        /// decoding throws; exceptions are handed to ExceptionHandler instead of propagating.
        /// </summary>
        public static SKImage LoadImage(string filePath)
        {
            if (!File.Exists(filePath))
                return null;

            SKImage img = null;
            try
            {
                using (var s = File.OpenRead(filePath))
                using (var skData = SKData.Create(s))
                    img = SKImage.FromEncodedData(skData);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return img;
        }

        public static void Clear()
        {
            CellCaches.Clear();
            S102Images.Clear();
            BathymetrySurfaces.Clear();
        }

        public static void ClearBaseImages()
        {
            foreach (var cache in CellCaches.Values)
            {
                cache.ClearBaseImages();
            }

            // Removes every global entry whose key lacks "_nogo", so safety contour entries are
            // removed too, and disposes each removed image. Enumerating a ConcurrentDictionary
            // while removing from it does not throw.
            foreach (var key in S102Images.Keys)
            {
                if (key.Contains("_nogo")) continue;
                S102Images.TryRemove(key, out var image);
                image?.Dispose();
            }
        }

        public static void ClearNoGoImages()
        {
            foreach (var cache in CellCaches.Values)
            {
                cache.ClearNoGoImages();
            }

            foreach (var key in S102Images.Keys)
            {
                if (key.Contains("_nogo"))
                {
                    S102Images.TryRemove(key, out var image);
                    image?.Dispose();
                }
            }
        }

        public static void ClearSafetyContourImages()
        {
            foreach (var cache in CellCaches.Values)
            {
                cache.ClearSafetyContourImages();
            }

            foreach (var key in S102Images.Keys)
            {
                if (key.Contains("_safetycontour"))
                {
                    S102Images.TryRemove(key, out var image);
                    image?.Dispose();
                }
            }
        }

        public static S100AppSettings S100AppSettings { get; set; }

        /// <summary>
        /// Example: ImagePath "cellA" with Use3DBathymetryImage true gives "cellA_3D" followed by
        /// S102Service.ImageExtension.
        /// </summary>
        public static string GetS102BaseImageFilePath(BathymetricSurface bathymetricSurface)
        {
            return bathymetricSurface.ImagePath + (S100AppSettings.Use3DBathymetryImage ? "_3D" : "_2D") + S102Service.ImageExtension;
        }

        /// <summary>
        /// Same as the base path but with "_nogo" before the dimension suffix, e.g. "cellA_nogo_2D"
        /// plus the extension.
        /// </summary>
        public static string GetS102NoGoImageFilePath(BathymetricSurface bathymetricSurface)
        {
            return bathymetricSurface.ImagePath + "_nogo" + (S100AppSettings.Use3DBathymetryImage ? "_3D" : "_2D") + S102Service.ImageExtension;
        }

        /// <summary>
        /// Only acts when the cell's surface was cached. The keys are rebuilt with a non-WLA
        /// S102ImageMeta, so each key is BasePath plus a type suffix and ignores Timestamp; the
        /// cell's own cache is then cleared, which disposes its images.
        /// </summary>
        public static void ClearCellCache(S102CellInfo s102CellInfo)
        {
            if (BathymetrySurfaces.TryRemove(s102CellInfo.BaseFileName, out var _depthSurface))
            {
                var meta = new S102ImageMeta(s102CellInfo.BasePath, S100AppSettings.Use3DBathymetryImage);
                var baseImageKey = meta.GetFilePathForType("_base");
                S102Images.TryRemove(baseImageKey, out var image);

                var noGoImageKey = meta.GetFilePathForType("_nogo");
                S102Images.TryRemove(noGoImageKey, out var nogoImage);

                var safetyContourImageKey = meta.GetFilePathForType("_safetycontour");
                S102Images.TryRemove(safetyContourImageKey, out var safetyContourImage);

                var cache = GetCellCache(s102CellInfo.BasePath);
                cache.Clear();

            }
        }

        /// <summary>
        /// Returns the cache for key, creating and registering an empty one on a miss.
        /// </summary>
        public static S102CellCache GetCellCache(string key)
        {
            CellCaches.TryGetValue(key, out var cellCache);
            if (cellCache != null) return cellCache;
            cellCache = new S102CellCache(key);
            CellCaches.TryAdd(key, cellCache);
            return cellCache;
        }
    }

    /// <summary>
    /// A bounded map that remembers keys in insertion order and, once size distinct keys are held,
    /// drops the oldest before adding a new one. Example with size 2: Add A, Add B, then Add C
    /// removes A; adding B again only replaces its value and keeps its queue position. Reads don't
    /// take the lock.
    /// </summary>
    public class ConcurrentDictionaryQueue<TKey, TValue>
    {
        private readonly int size;

        private Queue<TKey> queue;

        private readonly ConcurrentDictionary<TKey, TValue> dictionary;

        public ConcurrentDictionaryQueue(int size)
        {
            this.size = size;

            dictionary = new ConcurrentDictionary<TKey, TValue>();

            queue = new Queue<TKey>();
        }

        public void Add(TKey key, TValue value)
        {
            // The lock keeps the queue and the dictionary in step across the check, the eviction
            // and the insert.
            lock (dictionary)
            {
                if (!dictionary.ContainsKey(key))
                {
                    // With size 0 this branch runs on the first Add, and Dequeue on the empty
                    // queue throws, so size must be at least 1.
                    if (queue.Count >= size)
                    {
                        TKey idKey = queue.Dequeue();

                        dictionary.TryRemove(idKey, out var _);
                    }

                    queue.Enqueue(key);
                }

                dictionary[key] = value;
            }
        }

        /// <summary>
        /// Returns the found value, or default(TValue) on a miss, and also sets value.
        /// </summary>
        public TValue TryGetValue(TKey key, out TValue value)
        {
            dictionary.TryGetValue(key, out value);

            return value;
        }

        public void Clear()
        {
            lock (dictionary)
            {
                dictionary.Clear();

                // A fresh queue replaces the old one inside the same lock, so no stale keys drive
                // later evictions.
                queue = new Queue<TKey>();
            }
        }
    }
}
