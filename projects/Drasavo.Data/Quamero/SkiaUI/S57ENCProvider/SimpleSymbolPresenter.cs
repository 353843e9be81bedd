/*
 * Draws one named chart symbol, and optionally a text label, at a geographic point on an SKCanvas.
 * Each constructor looks up the symbol name through ENCTheme.SymbolData, wraps every returned
 * reference in an ENCSymbol and can apply a rotation and a user matrix. RenderToScreen turns the
 * point's longitude and latitude into a pixel through the IGISView, skips points outside the
 * view's pixel bounds, draws the label and then calls RenderFixed. RenderFixed records every
 * symbol into a fresh SKPicture through GetSKPicture, draws each at the location and disposes it,
 * so pictures are rebuilt on every render.
 */
using SkiaSharp;
using System.Collections.Generic;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.IO.Spatial;
using Drasavo.Data.S52;
using Drasavo.Data.General;
using System;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class SimpleSymbolPresenter : GlobeTextPointPresenter
    {
        /// <summary>
        /// Filled once by the constructor and reused for every render.
        /// </summary>
        List<ENCSymbol> symbols = new List<ENCSymbol>();
        IGISView gisView;


        public SimpleSymbolPresenter(string strSymbol, IGISView gisView)
        {
            foreach (ENCResourceSymbolRef encResourceSymbol in ENCTheme.SymbolData(strSymbol))
            {
                ENCSymbol symbol = new ENCSymbol(encResourceSymbol);
                symbols.Add(symbol);
            }

            this.gisView = gisView;
        }

        /// <summary>
        /// The rotation is in degrees and is applied to every symbol part before it is stored.
        /// </summary>
        public SimpleSymbolPresenter(string strSymbol, double rotation, IGISView gisView)
        {
            foreach (ENCResourceSymbolRef encResourceSymbol in ENCTheme.SymbolData(strSymbol))
            {
                ENCSymbol symbol = new ENCSymbol(encResourceSymbol);
                symbol.ApplyTransform(SKMatrix.CreateRotationDegrees((float)rotation));
                symbols.Add(symbol);
            }

            this.gisView = gisView;
        }

        public SimpleSymbolPresenter(string strSymbol, SKMatrix userTransform, IGISView gisView)
        {
            // apply the symbol level transform
            foreach (ENCResourceSymbolRef encResourceSymbol in ENCTheme.SymbolData(strSymbol))
            {
                ENCSymbol symbol = new ENCSymbol(encResourceSymbol);
                symbol.ApplyTransform(userTransform);
                symbols.Add(symbol);
            }
            this.gisView = gisView;
        }
        
        /// <summary>
        /// Rotation is applied first and userTransform second, in the same order for every symbol
        /// part.
        /// </summary>
        public SimpleSymbolPresenter(string strSymbol, double rotation, SKMatrix userTransform, IGISView gisView)
        {
            // apply the symbol level transform
            foreach (ENCResourceSymbolRef encResourceSymbol in ENCTheme.SymbolData(strSymbol))
            {
                ENCSymbol symbol = new ENCSymbol(encResourceSymbol);
                symbol.ApplyTransform(SKMatrix.CreateRotationDegrees((float)rotation));
                symbol.ApplyTransform(userTransform);
                symbols.Add(symbol);
            }
            this.gisView = gisView;
        }

        public void RenderToScreen(SKCanvas skCanvas, TextPoint point)
        {
            GPoint pt = new GPoint(point.Longitude, point.Latitude);
            var pixel = gisView.GetPixelPoint(pt);
            var id = gisView.GetHashCode();
            // Points whose pixel lies outside the view's pixel bounds draw nothing, neither the
            // label nor the symbol.
            if (gisView.GetPixelBounds().Contains(pixel.X, pixel.Y))
            {
                var locationLLA = Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(pixel);
                if (!string.IsNullOrEmpty(point.Text))
                {
                    using (var textBlob = AdornerHelper.GetFormattedText(point.Text, AdornerHelper.OverlayTextFontSize, "Arial"))
                    {
                        // The label is drawn with the CHBLK colour at the same location the symbol
                        // uses, and before it, so the symbol is painted over the text.
                        skCanvas.DrawText(textBlob, locationLLA.X, locationLLA.Y, AdornerHelper.BrushProvider(S52Brush.CHBLK.ToString(), 0));
                    }
                }

                RenderFixed(skCanvas, locationLLA);
            }
        }

        /// <summary>
        /// Each picture is built for this call only and disposed right after it is drawn.
        /// </summary>
        public void RenderFixed(SKCanvas skCanvas, SKPoint location)
        {
            foreach (var picture in GetSKPicture(symbols))
            {
                if (picture != null)
                    skCanvas.DrawPicture(picture, location);
                picture.Dispose();
            }
        }

        static SKPaint selectedPen;
        static SKPaint selectedBrush;
        /// <summary>
        /// Sets up two translucent red paints: a 1-pixel stroke at alpha 128 and a fill at alpha
        /// 64.
        /// </summary>
        static SimpleSymbolPresenter()
        {
            selectedPen = new SKPaint();
            selectedPen.Color = new SKColor((byte)(128), 255, 0, 0);
            selectedPen.StrokeWidth = 1;
            selectedPen.IsStroke = true;
            selectedBrush = new SKPaint();
            selectedBrush.Color = new SKColor((byte)(64), 255, 0, 0);
        }

        /// <summary>
        /// Returns one picture per symbol that records without error; a symbol that throws is
        /// reported and left out, so the list can be shorter than the input.
        /// </summary>
        public static List<SKPicture> GetSKPicture(List<ENCSymbol> symbols)
        {
            List<SKPicture> definitions = new List<SKPicture>();

            foreach (ENCSymbol symbol in symbols)
            {
                try
                {
                    // The recording bounds are the union of the untransformed path bounds.
                    SKRect rect = SKRect.Empty;
                    SKPicture skPicture = null;

                    var skPaths = symbol.SymbolPaths;

                    for (int i = 0; i < skPaths.Count; ++i)
                    {
                        rect.Union(skPaths[i].Bounds);
                    }

                    using (var pictureRecorder = new SKPictureRecorder())
                    {
                        pictureRecorder.BeginRecording(rect);

                        int i = 0;
                        foreach (var skPath in symbol.SymbolPaths)
                        {
                            using (var path = new SKPath(skPath))
                            {
                                // Each path is copied before being transformed, so the symbol's
                                // own paths keep their original coordinates.
                                var skMatrix = symbol.transform;
                                path.Transform(ref skMatrix);

                                if (symbol.SymbolPaths == null)
                                    continue;
                                
                                //  Renders on inactive layers are disabled via !symbol.IsVisible
                                if (symbol.IsVisible)
                                {
                                    SKPaint skFill = symbol.fill();
                                    SKPaint skPen = symbol.pen();

                                    // A fill is drawn only when the symbol has a name; a nameless
                                    // symbol gets its outlines only.
                                    if (skFill != null)
                                    {
                                        if (symbol.symbolName != null)
                                        {
                                            if (symbol.symbolName.Contains("ISODGR01") && i == 1)
                                            {
                                                skFill = ENCTheme.Brush("CHWHT", 0)();
                                            }                                         
                                            // For names containing "PILB" or "POSGEN" only the
                                            // third drawn part is filled. Example with three
                                            // parts: i = 0 and i = 1 draw only their pen, i = 2
                                            // also gets symbol.fill().
                                            if (symbol.symbolName.Contains("PILB"))
                                            {
                                                skFill = null;
                                                if (i == 2)
                                                {
                                                    skFill = symbol.fill();
                                                }
                                            }
                                            // Names containing "NEWOBJ01" fill their second and
                                            // third parts white; "ISODGR01" does so for the second
                                            // part only.
                                            if (symbol.symbolName.Contains("NEWOBJ01"))
                                            {
                                                if (i == 1 || i == 2)
                                                {
                                                    skFill = ENCTheme.Brush("CHWHT", 0)();
                                                }
                                            }
                                            if (symbol.symbolName.Contains("HILTOP"))
                                            {
                                                skPen = null;
                                            }
                                            if (symbol.symbolName.Contains("POSGEN"))
                                            {
                                                skFill = null;
                                                if (i == 2)
                                                {
                                                    skFill = symbol.fill();
                                                }
                                            }
                                            if (symbol.symbolName.Contains("BLKADJ01-B"))
                                            {
                                                // The Lighten blend mode is set on the fill paint
                                                // that symbol.fill() returned.
                                                skFill.BlendMode = SKBlendMode.Lighten;
                                            }

                                            if (skFill != null)
                                                pictureRecorder.RecordingCanvas.DrawPath(path, skFill);
                                        }
                                    }

                                    // The pen is drawn after the fill so outlines stay on top;
                                    // "HILTOP" names skip outlines entirely.
                                    if (skPen != null)
                                        pictureRecorder.RecordingCanvas.DrawPath(path, skPen);

                                    ++i;
                                }
                            }
                        }

                        skPicture = pictureRecorder.EndRecording();
                        definitions.Add(skPicture);
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }

            return definitions;
        }
    }

}
