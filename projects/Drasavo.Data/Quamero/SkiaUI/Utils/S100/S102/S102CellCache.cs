/*
 * Holds, per cell, decoded images keyed by file path together with contour point lists, and loads
 * images on demand through S102Service.ReadImage. The clear methods take a private lock, snapshot
 * the matching keys and dispose each image they remove; reads and AddImage don't take the lock.
 */
using Quamero.Data.S100;
using Quamero.Data.S102;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Principal;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public class S102CellCache
    {
        public string Key { get; set; }

        /// <summary>
        /// Values are copied before the map is cleared, so each image is disposed only after no
        /// entry refers to it.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                var images = ImagesByTimeStamp.Values.ToList();
                ImagesByTimeStamp.Clear();
                Contours.Clear();
                foreach (var image in images)
                {
                    image.Dispose();
                }
            }
        }

        public void ClearBaseImages()
        {
            lock (_lock)
            {
                // Keys are matched by substring and copied to a list first, so removal does not
                // alter the sequence being filtered.
                var keys = ImagesByTimeStamp.Keys.Where(k => k.Contains("_base")).ToList();
                foreach (var key in keys)
                {
                    if (ImagesByTimeStamp.TryRemove(key, out var image))
                    {
                        image.Dispose();
                    }
                }
            }
        }

        public void ClearNoGoImages()
        {
            lock (_lock)
            {
                var keys = ImagesByTimeStamp.Keys.Where(k => k.Contains("_nogo")).ToList();
                foreach (var key in keys)
                {
                    if (ImagesByTimeStamp.TryRemove(key, out var image))
                    {
                        image.Dispose();
                    }
                }
            }
        }

        public void ClearSafetyContourImages()
        {
            lock (_lock)
            {
                var keys = ImagesByTimeStamp.Keys.Where(k => k.Contains("_safetycontour")).ToList();
                foreach (var key in keys)
                {
                    if (ImagesByTimeStamp.TryRemove(key, out var image))
                    {
                        image.Dispose();
                    }
                }
            }
        }

        public ConcurrentDictionary<string, SKImage> ImagesByTimeStamp { get; set; } = new ConcurrentDictionary<string, SKImage>();
        public ConcurrentDictionary<string, List<GM_Point>> Contours { get; set; } = new ConcurrentDictionary<string, List<GM_Point>>();
        private readonly object _lock = new object();

        public S102CellCache(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// On a miss the image is read from disk and cached; when the read yields null, null is
        /// returned and nothing is cached.
        /// </summary>
        public SKImage GetImageFromCache(string imageKey)
        {
            SKImage image = null;
            ImagesByTimeStamp.TryGetValue(imageKey, out image);

            if (image == null)
            {
                image = S102Service.ReadImage(imageKey);

                if (image != null)
                {
                    AddImage(imageKey, image);
                }
            }

            return image;
        }

        /// <summary>
        /// TryAdd leaves an existing entry for the same key unchanged.
        /// </summary>
        public void AddImage(string key, SKImage image)
        {
            ImagesByTimeStamp.TryAdd(key, image);
        }

        /// <summary>
        /// Example: timestamp 1200 with is3D true gives Path.Combine(cell.BasePath,
        /// "1200_3D.webp").
        /// </summary>
        public static string GetImageKey(S102CellInfo cell, bool is3D, int timestamp)
        {
            var dims = is3D ? "3D" : "2D";
            return Path.Combine(cell.BasePath, $"{timestamp}_{dims}.webp");
        }
    }
}
