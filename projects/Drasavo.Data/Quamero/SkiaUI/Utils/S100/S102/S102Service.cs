/*
 * Builds S-102 bathymetry raster images (base, no-go and safety contour) and depth contour files
 * for a cell, writes them to disk, and keeps them in S102Cache so an image already cached under
 * the same path is not regenerated. CreateS102Image makes one set without water level adjustment.
 * Create102WlaImages makes a set per timestamp with adjustment applied. The per-timestamp run
 * registers the cell name in a cancellation table, so a second request for the same cell returns
 * at once. The setting-change handlers use that table to stop runs before clearing the caches they
 * invalidate. Contours are stored in a small binary format that WriteContours and ReadContours
 * mirror.
 */
using Quamero.Data.S100;
using Quamero.Data.S102;
using Drasavo.Data.General;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Drasavo.Data.Utils;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public static class S102Service
    {
        /// <summary>
        /// WriteImage encodes every image with this format at quality 90; ImageExtension is the
        /// matching file suffix and has to be changed together with it.
        /// </summary>
        public static SKEncodedImageFormat ImageFormat = SKEncodedImageFormat.Webp;
        public static string ImageExtension = ".webp";
        /// <summary>
        /// Appended to the surface image path in CreateS102Image, and to a bare timestamp in
        /// GetContourFileName.
        /// </summary>
        public static string ContourExtension = ".ctr";
        /// <summary>
        /// Keyed by cell name, with one entry per running timestamp generation; CreateWlaImages
        /// adds the entry on start and removes it in its finally block.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CancellationTokenSource> activeProcesses = new ConcurrentDictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Returns null when the name is already registered, so callers must treat null as "already
        /// running". The unused source is disposed at once because nothing else holds it.
        /// </summary>
        public static CancellationTokenSource CreateProcess(string cellName)
        {
            var cts = new CancellationTokenSource();
            bool added = activeProcesses.TryAdd(cellName, cts);
            if (!added)
            {
                cts.Dispose();
                cts = null;
            }
            return cts;
        }

        /// <summary>
        /// Cancel only raises the flag; the entry stays until the owning run removes it, and the
        /// run notices at the start of its next GenerateArtefacts call.
        /// </summary>
        public static void CancelProcess(string cellName)
        {
            if (activeProcesses.TryGetValue(cellName, out var cts))
                cts.Cancel();
        }

        /// <summary>
        /// ConcurrentDictionary.Keys returns a snapshot, so runs that finish and remove themselves
        /// during the loop do not disturb the iteration.
        /// </summary>
        public static void CancelAllProcesses()
        {
            foreach (string key in activeProcesses.Keys)
                CancelProcess(key);
        }

        #region Event Handling

        /// <summary>
        /// Handles the event triggered when the surface interpolation setting changes.
        /// </summary>
        /// <remarks>This method cancels all ongoing interpolation processes and clears the base images from cache.
        /// It ensures that the cached data is consistent with the updated interpolation setting.</remarks>
        public static void HandleBaseSettingChanged()
        {
            // Handle the change of surface interpolation setting
            CancelAllProcesses();
            // Cancelling first means active runs stop at their next timestamp check instead of
            // refilling the cleared cache with images made under the old setting.
            S102Cache.ClearBaseImages();
        }

        /// <summary>
        /// Handles the event triggered when the "Data Coverage Mode" setting changes.
        /// </summary>
        /// <remarks>This method cancels any ongoing no-go zone calculations and clears the cached no-go
        /// zone images to ensure that subsequent operations use the updated setting.</remarks>
        public static void HandleNoGoSettingChanged()
        {
            // Handle the change of data coverage mode
            CancelAllProcesses();
            S102Cache.ClearNoGoImages();
        }

        /// <summary>
        /// Handles changes to the safety contour setting by canceling ongoing processes and clearing relevant image
        /// caches.
        /// </summary>
        /// <remarks>This method is typically called when the safety contour configuration changes,
        /// ensuring that all related cached images are invalidated and reprocessed with the updated settings.</remarks>
        public static void HandleSafetyContourSettingChanged()
        {
            // Handle the change of safety contour setting
            CancelAllProcesses();
            // A safety contour change clears both the base images and the safety contour images.
            S102Cache.ClearBaseImages();
            S102Cache.ClearSafetyContourImages();
        }
        #endregion

        /// <summary>
        /// Decodes each BaseFileName once and reuses the cached surface afterwards. ImagePath is
        /// reassigned on every call, so cells that share a base file all see the path of the most
        /// recent caller on the shared object.
        /// </summary>
        public static BathymetricSurface GetBathymetricSurface(S102CellInfo cell)
        {
            string filePath = cell.BaseFileName;
            BathymetricSurface surface;
            if (!S102Cache.BathymetrySurfaces.ContainsKey(filePath))
            {
                S102Decoder decoder = new S102Decoder();
                surface = decoder.LoadFile(filePath);
                S102Cache.BathymetrySurfaces[filePath] = surface;
            }
            else
            {
                surface = S102Cache.BathymetrySurfaces[filePath];
            }
            surface.ImagePath = cell.BasePath;
            return surface;
        }

        /// <summary>
        /// Produces the single non-time-stepped image set. Each image type is generated only if its
        /// path is not yet in S102Images, and a null image is skipped without caching. The contour
        /// file is rewritten on every call, and the display settings are saved last.
        /// </summary>
        public static void CreateS102Image(S102CellInfo cell, S100CellManager manager, S102DisplaySettings settings)
        {
            bool use3DImage = manager.AppSettings.Use3DBathymetryImage;
            BathymetricSurface depthSurface = GetBathymetricSurface(cell);
            S102ReadingsInterpolator interpolator = new S102ReadingsInterpolator(depthSurface.BathymetryCoverage, manager)
            {
                Use3DBathymetryImage = use3DImage,
                S102DisplaySettings = settings,
            };
            ImageProvider imageProvider = interpolator.CreateImageProvider(null, true, true);
            S102ImageMeta imageMeta = new S102ImageMeta(cell.BasePath, use3DImage, false);
            string baseImagePath = imageMeta.GetFilePathForType("_base");
            if (!S102Cache.S102Images.ContainsKey(baseImagePath))
            {
                SKImage baseImage = use3DImage ? imageProvider.GetBase3DImage() : imageProvider.GetBaseImage();
                if (baseImage != null)
                {
                    WriteAndCache(baseImagePath, baseImage);
                }
            }
            string noGoImagePath = imageMeta.GetFilePathForType("_nogo");
            if (!S102Cache.S102Images.ContainsKey(noGoImagePath))
            {
                SKImage noGoImage = imageProvider.GetNoGoImage();
                if (noGoImage != null)
                {
                    WriteAndCache(noGoImagePath, noGoImage);
                }
            }
            string safetyContourImagePath = imageMeta.GetFilePathForType("_safetycontour");
            if (!S102Cache.S102Images.ContainsKey(safetyContourImagePath))
            {
                SKImage safetyContourImage = imageProvider.GetSafetyContourImage();
                if (safetyContourImage != null)
                {
                    WriteAndCache(safetyContourImagePath, safetyContourImage);
                }
            }
            // Write contour data
            List<List<GM_Point>> contour = imageProvider.S102Contour;
            if (contour != null)
            {
                // ImagePath was just set to cell.BasePath by GetBathymetricSurface, so the contour
                // file sits beside the base path with ContourExtension appended.
                string contourFilePath = depthSurface.ImagePath + S102Service.ContourExtension;
                WriteContours(contour, contourFilePath);
            }
            settings.Save(cell.DisplaySettingsFilePath);
        }

        /// <summary>
        /// If another run for the cell is active, CreateWlaImages returns normally and the settings
        /// are still saved. A cancelled run throws OperationCanceledException here instead, and the
        /// save is skipped.
        /// </summary>
        public static async Task Create102WlaImages(S102CellInfo cell, S100CellManager manager, S102DisplaySettings settings)
        {
            await CreateWlaImages(cell, manager, settings);
            settings.Save(cell.DisplaySettingsFilePath);
        }

        /// <summary>
        /// The result takes the size of bottom; top is drawn at the origin and clipped to that
        /// size, and a null top yields a copy of bottom. The snapshot stays valid after the surface
        /// is disposed.
        /// </summary>
        public static SKImage OverlayImages(SKImage bottom, SKImage top)
        {
            using (var surface = SKSurface.Create(new SKImageInfo(bottom.Width, bottom.Height)))
            {
                SKCanvas canvas = surface.Canvas;
                // Draw Image
                canvas.DrawImage(bottom, 0, 0);
                if (top != null)
                    canvas.DrawImage(top, 0, 0);
                return surface.Snapshot();
            }
        }

        /// <summary>
        /// For example, timestamp 12 gives "12.ctr".
        /// </summary>
        private static string GetContourFileName(int timestamp)
        {
            return $"{timestamp}{S102Service.ContourExtension}";
        }

        /// <summary>
        /// Creates and populates WLA (Water Level Adjust) images for the specified cell, including
        /// base, No-Go and safety contour images and contours, for each timestamp.
        /// </summary>
        /// <param name="cell">The S102 cell containing the bathymetry data and base path for image generation. Cannot be null.</param>
        /// <param name="manager">The S100 cell manager that provides application settings and timestamp information for image processing.
        /// Cannot be null.</param>
        /// <param name="settings">The 102 display settings that control rendering and display of the generated images. Cannot be null.</param>
        private static async Task CreateWlaImages(S102CellInfo cell, S100CellManager manager, S102DisplaySettings settings, bool genBaseImage = true, bool genNoGoImage = true, bool generateContour = true)
        {
            // A null result means this cell name is already registered, so nothing is generated
            // and the finally block is never entered.
            CancellationTokenSource cts = CreateProcess(cell.Name);
            if (cts == null) { return; } // Already processing or cancelled
            try
            {
                // Ensure directory exists
                if (!Directory.Exists(cell.BasePath))
                    Directory.CreateDirectory(cell.BasePath);

                // Calculate WLA Images generation duration
                var sw = new Stopwatch();
                // The stopwatch serves only the trace line at the end of the run.
                sw.Start();
                bool use3DImage = manager.AppSettings.Use3DBathymetryImage;
                BathymetricSurface depthSurface = GetBathymetricSurface(cell);
                S102ReadingsInterpolator interpolator = new S102ReadingsInterpolator(depthSurface.BathymetryCoverage, manager)
                {
                    ApplyWaterLevelAdjustment = true,
                    Use3DBathymetryImage = use3DImage,
                    S102DisplaySettings = settings,
                };
                // Images representing our current water level
                int currentTimestamp = manager.Timestamp;

                // Initialisation of image meta for future timestamps
                S102ImageMeta imageMeta = new S102ImageMeta(cell.BasePath, use3DImage, true);

                // iterate through all timestamps and calculate images for future levels
                for (int timestamp = currentTimestamp; timestamp <= manager.TimestampsCount; timestamp += manager.TimeInterval)
                {
                    // The forward loop starts exactly at the current timestamp and steps by
                    // TimeInterval up to TimestampsCount inclusive. With current 5, count 10 and
                    // interval 2 it covers 5, 7 and 9; the backward loop then covers 1 and 3. In
                    // preview mode each loop stops after its first timestamp.
                    var sp = $"Creating S102 WLA Image {timestamp} of {manager.TimestampsCount} {cell.Name}";
                    manager.S100_DatabaseManager.NotifyProgressChanged(null, new ProgressChangedEventArgs(timestamp, sp));
                    // imageMeta is shared across iterations, so Timestamp must be set before
                    // GenerateArtefacts reads it to choose the time slice.
                    imageMeta.Timestamp = timestamp;
                    await GenerateArtefacts(imageMeta, manager, interpolator, cts);
                    if (manager.Preview) { break; }
                }

                // iterate through all timestamps and calculate images for past levels ( > currentTimestamp - 1)
                for (int timestamp = 1; timestamp <= currentTimestamp - 1; timestamp += manager.TimeInterval)
                {
                    var sp = $"Creating S102 WLA Image {timestamp} of {currentTimestamp - 1} {cell.Name}";
                    manager.S100_DatabaseManager.NotifyProgressChanged(null, new ProgressChangedEventArgs(timestamp, sp));
                    imageMeta.Timestamp = timestamp;
                    await GenerateArtefacts(imageMeta, manager, interpolator, cts);
                    if (manager.Preview) { break; }
                }
                sw.Stop();
                Trace.WriteLine($"WLA images for {cell.Name} ({currentTimestamp} - {manager.TimestampsCount}): {sw.Elapsed.TotalSeconds}s");
            }
            finally
            {
                // Remove from active process
                activeProcesses.TryRemove(cell.Name, out var _);
                // The finally block runs on success, cancellation or error. Removing the entry
                // lets a later request for the same cell start a new run.
                cts.Dispose();
            }
        }

        /// <summary>
        /// Throws OperationCanceledException when cancellation was requested, which ends both
        /// timestamp loops in CreateWlaImages. Task.Yield makes the rest of the work run as a
        /// continuation rather than synchronously inside the caller's loop step.
        /// </summary>
        private static async Task GenerateArtefacts(S102ImageMeta imageMeta, S100CellManager manager, S102ReadingsInterpolator interpolator, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) { throw new OperationCanceledException(); }
            await Task.Yield();
            ImageProvider imageProvider = interpolator.CreateImageProvider(imageMeta.Timestamp, true, true); // we always want to make a selection for the current timestamp
            if (imageProvider != null)
            {
                // The existence checks here use the per-cell cache keyed by BasePath, not the
                // global S102Images dictionary that CreateS102Image checks.
                S102CellCache cellCache = S102Cache.GetCellCache(imageMeta.BasePath);
                string baseImagePath = imageMeta.GetFilePathForType("_base");
                if (!cellCache.ImagesByTimeStamp.ContainsKey(baseImagePath))
                {
                    SKImage baseImage = manager.AppSettings.Use3DBathymetryImage ? imageProvider.GetBase3DImage() : imageProvider.GetBaseImage();
                    if (baseImage != null)
                    {
                        WriteAndCache(cellCache, baseImagePath, baseImage);
                    }
                }
                // No Go images
                string noGoImagePath = imageMeta.GetFilePathForType("_nogo");
                if (!cellCache.ImagesByTimeStamp.ContainsKey(noGoImagePath))
                {
                    SKImage noGoImage = imageProvider.GetNoGoImage();
                    if (noGoImage != null)
                    {
                        WriteAndCache(cellCache, noGoImagePath, noGoImage);
                    }
                }
                // Safety Contour image
                string safetyContourImagePath = imageMeta.GetFilePathForType("_safetycontour");
                if (!cellCache.ImagesByTimeStamp.ContainsKey(safetyContourImagePath))
                {
                    SKImage contourImage = imageProvider.GetSafetyContourImage();
                    if (contourImage != null)
                    {
                        WriteAndCache(cellCache, safetyContourImagePath, contourImage);
                    }
                }
                // Write Depth Area Contours
                if (imageProvider.S102Contour != null)
                {
                    // Unlike the images, the contour file is rewritten for every timestamp without
                    // checking whether it already exists.
                    string contourFilePath = imageMeta.GetFilePathForType("_ctr");
                    WriteContours(imageProvider.S102Contour, contourFilePath);
                }
            }
        }

        /// <summary>
        /// The image is cached even when writing fails, because WriteImage reports its errors
        /// itself instead of throwing.
        /// </summary>
        private static void WriteAndCache(string path, SKImage image)
        {
            WriteImage(image, path);
            S102Cache.S102Images[path] = image;
        }
        private static void WriteAndCache(S102CellCache cache, string path, SKImage image)
        {
            WriteImage(image, path);
            cache.ImagesByTimeStamp[path] = image;
        }

        /// <summary>
        /// Creates the target directory when needed, then encodes with ImageFormat at quality 90.
        /// </summary>
        private static void WriteImage(SKImage sKImage, string filePath)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);
                if (!Directory.Exists(fileInfo.DirectoryName))
                    Directory.CreateDirectory(fileInfo.DirectoryName);
                SKData data = sKImage.Encode(ImageFormat, 90);
                // FileMode.Create truncates, so a shorter image fully replaces a longer file.
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    data.SaveTo(stream);
                }
            }
            catch (Exception ex)
            {
                // Errors are handed to ExceptionHandler and not rethrown.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Returns null both for a missing file and for a file that fails to decode.
        /// </summary>
        public static SKImage ReadImage(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return null;
                return SKImage.FromEncodedData(filePath);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return null;
        }

        /// <summary>
        /// The format is an Int32 ring count, then for each ring an Int32 point count followed by
        /// each point's own serialized form. The method returns without reporting anything on
        /// error.
        /// </summary>
        public static void WriteContours(List<List<GM_Point>> contour, string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        writer.Write(contour.Count);
                        for (int i = 0; i < contour.Count; i++)
                        {
                            var list = contour[i];
                            writer.Write(list.Count);
                            for (int j = 0; j < list.Count; j++)
                            {
                                var item = list[j];
                                item.Write(writer);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors WriteContours. A missing file gives an empty list, and a read error returns the
        /// rings read before the failure.
        /// </summary>
        public static List<List<GM_Point>> ReadContours(string filePath)
        {
            var list = new List<List<GM_Point>>();
            if (File.Exists(filePath))
            {
                try
                {
                    using (var stream = FileOpener.Read(filePath))
                    {
                        using (var reader = new BinaryReader(stream))
                        {
                            int count = reader.ReadInt32();
                            for (int i = 0; i < count; i++)
                            {
                                var subItems = new List<GM_Point>();

                                int subCount = reader.ReadInt32();
                                for (int j = 0; j < subCount; j++)
                                {
                                    var item = new GM_Point();
                                    item.Read(reader);
                                    subItems.Add(item);
                                }

                                // Empty rings are dropped, so written point counts of [3, 0, 2]
                                // read back as two rings, and ring indices can shift.
                                if (subItems.Count > 0)
                                    list.Add(subItems);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
            return list;
        }
    }
}
