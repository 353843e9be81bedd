/*
 * Renders a point feature as one recorded Skia picture per ENCSymbol, plus optional text labels,
 * all anchored at the projected point. Symbols arrive through AddSymbols, which builds a new
 * ENCSymbol from each resource reference and can optionally transform it, or through AddSymbol.
 * RenderToLayer draws every visible path of each symbol with its fill and outline, with fixed
 * per-name adjustments keyed on the order of the drawn paths. OverrideBrush and OverridePen, when
 * set, replace the symbols' own paints; UserMarkPresenter uses them. The constructor points
 * VisibilityCheck at AggregateVisibility, which requires every query added through AddVisibility
 * to pass.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.General;
using Drasavo.Data.S52;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using static Quamero.GlobeViewer.GlobeView.PresenterBase;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class SymbolPresenter : GlobeTextPointPresenter, IAggregatedVisibility 
    {
        public bool flagThis;
        public string Symbol;

        #region Data members

        /// <summary>
        /// May be null, in which case every non-empty text entry is drawn whatever its display
        /// grouping.
        /// </summary>
        private readonly S52Options encOptions;

        #endregion

        public SymbolPresenter(S52Options options = null)
        {
            this.encOptions = options;

            this.symbols = new List<ENCSymbol>();

            this.VisibilityCheck = AggregateVisibility;
        }

        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        /// <summary>
        /// Add new ENCSymbols to the collection cloning the reference and transforming it if supplied
        /// </summary>
        public void AddSymbols(IEnumerable<ENCResourceSymbolRef> symbolRefs, SKMatrix transform)
        {
            foreach (var reference in symbolRefs)
            {
                var newArtifact = new ENCSymbol(reference);
                newArtifact.ApplyTransform(transform);
                this.Symbols.Add(newArtifact);
            }
        }

        public void AddSymbols(IEnumerable<ENCResourceSymbolRef> symbolRefs)
        {
            foreach (var reference in symbolRefs)
            {
                var newArtifact = new ENCSymbol(reference);
                this.Symbols.Add(newArtifact);
            }
        }

        /// <summary>
        /// Adds the given instance itself, so later changes to it show up on the next render.
        /// </summary>
        public void AddSymbol(ENCSymbol symbol)
        {
            this.symbols.Add(symbol);
        }

        public DisplayCategory Category { get; set; }

        private List<ENCSymbol> symbols = new List<ENCSymbol>();
        private List<ENCText> textEntries = new List<ENCText>();

        public List<ENCSymbol> Symbols
        {
            get { return symbols; }
        }

        /// <summary>
        /// Optional brush to be painted with if set, otherwise brushes of symbols are used
        /// </summary>
        public virtual SKPaint OverrideBrush { get; set; }

        /// <summary>
        /// Optional Pen to be painted with if set, otherwise Pens of symbols are used
        /// </summary>
        public virtual SKPaint OverridePen { get; set; }

        public void AddText(ENCText text)
        {
            this.textEntries.Add(text);
        }

        /// <summary>
        /// Text counts only when TextSize is positive and entries exist; it is drawn with a fixed
        /// black colour and size 20, so TextSize only gates it. With no text and no symbols,
        /// nothing is added.
        /// </summary>
        public override void RenderToLayer(TextPoint point, RenderingResult result)
        {
            var isTextVisible = this.TextSize > 0 && this.textEntries.Count > 0;

            if (!isTextVisible && this.Symbols.Count == 0)
                return;

            try
            {
                for (int index = 0; index < this.Symbols.Count; index++)
                {
                    var symbol = this.Symbols[index];

                    var paths = symbol.SymbolPaths;
                    // paths[0] requires at least one path. A symbol with none throws, and the
                    // catch below then ends the whole render, skipping the remaining symbols and
                    // all text.
                    var bounds = paths[0].Bounds;

                    for (int symbolpath = 0; symbolpath < paths.Count; symbolpath++)
                    {
                        // The union of all path bounds becomes the recording's cull rectangle;
                        // index 0 joins with itself, which changes nothing.
                        bounds.Union(paths[symbolpath].Bounds);
                    }

                    SKPicture picture = null;

                    //http://stackoverflow.com/questions/35713160/skiasharp-how-to-implement-opacity-mask

                    using (var recorder = new SKPictureRecorder())
                    {

                        recorder.BeginRecording(bounds);

                        // Counts only the paths actually drawn for visible symbols; the name-based
                        // cases below select paths by this index.
                        var pathIndex = 0;

                        for (int symbolpath = 0; symbolpath < paths.Count; symbolpath++)
                        {
                            // Transforms a copy, so the stored symbol path keeps its original
                            // coordinates across renders.
                            using (var path = new SKPath(paths[symbolpath]))
                            {
                                var transform = symbol.transform;
                                path.Transform(transform);

                                if (symbol.SymbolPaths == null)
                                    continue;

                                if (symbol.IsVisible)
                                {
                                    // get pen/brush [generators]
                                    var brush = OverrideBrush ?? symbol.fill();
                                    var pen = OverridePen ?? symbol.pen();

                                    // A fill is drawn only when the symbol has a name; a symbol
                                    // with a null symbolName still gets its outline. The name
                                    // cases run after the overrides are applied, so they can
                                    // replace an OverrideBrush. ISODGR01 path 1 and NEWOBJ01 paths
                                    // 1 and 2 take the ISDNG brush. PILB and POSGEN fill only path
                                    // 2, HILTOP drops the outline, and BLKADJ01-B switches the
                                    // brush to Lighten blending.
                                    if (brush != null && symbol.symbolName != null)
                                    {
                                        if (symbol.symbolName.Contains("ISODGR01") && pathIndex == 1)
                                        {
                                            brush = ENCTheme.Brush(S52Brush.ISDNG, 0)();
                                        }
                                    
                                        if (symbol.symbolName.Contains("PILB") )
                                        {
                                            brush = null;
                                            if (pathIndex == 2)
                                            {
                                                brush = symbol.fill();
                                            }
                                        }

                                        if(symbol.symbolName.Contains("NEWOBJ01"))
                                        {
                                            if (pathIndex == 1 || pathIndex == 2)
                                            {
                                                brush = ENCTheme.Brush(S52Brush.ISDNG, 0)();
                                            }
                                        }

                                        if (symbol.symbolName.Contains("HILTOP"))
                                        {
                                            pen = null;
                                        }
                                        if (symbol.symbolName.Contains("POSGEN"))
                                        {
                                            brush = null;
                                            if (pathIndex == 2)
                                            {
                                                brush = symbol.fill();
                                            }
                                        }

                                        if (symbol.symbolName.Contains("BLKADJ01-B"))
                                        {
                                            brush.BlendMode = SKBlendMode.Lighten;
                                        }

                                        if (brush != null)
                                        {
                                            recorder.RecordingCanvas.DrawPath(path, brush);
                                        }
                                    }

                                    if (pen != null)
                                    {
                                        recorder.RecordingCanvas.DrawPath(path, pen);
                                    }
                                    pathIndex++;
                                }
                            }
                        }

                        picture = recorder.EndRecording();
                    }
                    if (picture != null)
                    {
                        // Each symbol becomes its own rendering, placed at the projected point and
                        // tagged with the symbol name.
                        var pr = new S57SymbolRendering(picture, new SKPoint((float)point.Projected.X, (float)point.Projected.Y), symbol.symbolName);
                        result.AddRendering(pr);
                    }
                }

                if (isTextVisible)
                {
                    for (int texti = 0; texti < this.textEntries.Count; texti++)
                    {
                        var t = this.textEntries[texti];

                        // Text is filtered by the options' group visibility for the entry's
                        // displayGrouping; entries with empty text are skipped.
                        if (this.encOptions == null || this.encOptions.TextGroupVisibility[t.displayGrouping].IsVisible)
                        {
                            if (!string.IsNullOrEmpty(t.text))
                            {
                                var pt = new SKPoint((float)point.Projected.X, (float)point.Projected.Y);
                                result.AddRendering(new TextRendering(t.text, pt, SKColors.Black, 20.0));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is passed to ExceptionHandler. Renderings already added to the
                // result stay there.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Stops at the first failing query and returns false. An empty list returns true, so a
        /// presenter with no checks is always visible.
        /// </summary>
        protected bool AggregateVisibility()
        {
            for (int i = 0; i < this.visibilityChecks.Count; i++)
            {
                if (!this.visibilityChecks[i]())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
