/*
 * Caches SkiaSharp paints by string key: fill brushes are built from BrushInfo, and stroke pens
 * are built as clones of the brush for the pen's BrushInfo. Brushes and pens share one dictionary,
 * so a later create call with a key that is already present returns the cached paint unchanged,
 * whether it was made as a brush or as a pen.
 */
using Drasavo.Data.General;
using Quamero.Media;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class ResourceCache : IResourceCache
    {
        public Dictionary<string, SKPaint> ResourceDictionary = new Dictionary<string, SKPaint>();
        public SKPaint CreateSolidColourBrush(BrushInfo brushInfo)
        {
            SKPaint skPaint = null;
            if (!ResourceDictionary.TryGetValue(brushInfo.Key, out skPaint))
            {
                var color = MediaConverter.ColourFromRGB(brushInfo.ColourKey);
                skPaint = new SKPaint();
                // Opacity is a 0 to 1 fraction here, not a percentage: 0.5 gives 127.5, which the
                // cast truncates to 127.
                skPaint.Color = color.WithAlpha((byte)(255f * brushInfo.Opacity));
                // The SrcOver blend mode blends with destination pixels, so translucent fills are
                // drawn over what lies beneath.
                skPaint.BlendMode = SKBlendMode.SrcOver;
                ResourceDictionary.Add(brushInfo.Key, skPaint);
            }
            return skPaint;
        }

        public SKPaint GetBrush(string key)
        {
            SKPaint brush = null;
            try
            {
                // A null key makes TryGetValue throw; the exception goes to ExceptionHandler and
                // null is returned, the same result as a missing key.
                if (ResourceDictionary.TryGetValue(key, out SKPaint sKPaint))
                    brush = sKPaint;
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return brush;
        }

        public SKPaint CreatePenStroke(PenInfo penInfo)
        {
            SKPaint skPaint = null;
            // A null penInfo returns null without touching the cache.
            if (penInfo != null && !ResourceDictionary.TryGetValue(penInfo.Key, out skPaint))
            {
                skPaint = CreateSolidColourBrush(penInfo.BrushInfo);
                // The cached brush is cloned so that the stroke settings below do not change the
                // shared fill paint.
                skPaint = skPaint.Clone();
                skPaint.Style = SKPaintStyle.Stroke;
                skPaint.StrokeWidth = penInfo.Thickness;
                // Only StartCap sets the stroke cap: Flat maps to Butt, Square to Square, and
                // every other value to Round.
                switch (penInfo.StartCap)
                {
                    case Quamero.Media.CapStyle.Flat:
                        skPaint.StrokeCap = SKStrokeCap.Butt;
                        break;
                    case Quamero.Media.CapStyle.Square:
                        skPaint.StrokeCap = SKStrokeCap.Square;
                        break;
                    default:
                        skPaint.StrokeCap = SKStrokeCap.Round;
                        break;
                }
                ResourceDictionary.Add(penInfo.Key, skPaint);
            }
            return skPaint;
        }

        public SKPaint GetPen(string key)
        {
            SKPaint pen = null;
            try
            {
                if (ResourceDictionary.TryGetValue(key, out SKPaint sKPaint))
                    pen = sKPaint;
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return pen;
        }
    }
}
