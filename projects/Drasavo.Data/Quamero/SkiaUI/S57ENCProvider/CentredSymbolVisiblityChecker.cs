/*
 * Pairs an ENC area feature with its ENCAreaCentre and GlobePresenter for a visibility query on
 * the symbols placed at that centre. The constructor stores these and fills SymbolsToCull with
 * symbol name fragments. IsVisible walks the symbol presenter's symbols against the centre's
 * visible placements for the current view bounds, checking each symbol name against SymbolsToCull,
 * and returns true.
 */
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Data;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class CentredSymbolVisiblityChecker
    {
        /// <summary>
        /// Symbol names are matched by substring, so any name that merely contains one of these
        /// entries also counts as a match.
        /// </summary>
        public HashSet<string> SymbolsToCull = new HashSet<string>(); 
        public CentredSymbolVisiblityChecker(Feature feature, ENCAreaCentre centroid, GlobePresenter presenter)
        {
            this.centroid = centroid;
            Feature = feature;
            // The centre's presenter must be a SymbolPresenter; any other type makes this cast
            // throw InvalidCastException.
            this.SymbolPresenter = (SymbolPresenter)centroid.Presenter;
            // The same GlobePresenter serves as both GISView and Presenter.
            GISView = presenter;
            Presenter = presenter;

            SymbolsToCull.Add("DWRTPT51");
            SymbolsToCull.Add("FSHRES");
            SymbolsToCull.Add("INFARE51");
            SymbolsToCull.Add("ACHRES"); // anchorage

            SymbolsToCull.Add("PRCARE51");
            SymbolsToCull.Add("CTNARE51");
            SymbolsToCull.Add("CTYARE"); // port area text
            SymbolsToCull.Add("ENTRES");

            SymbolsToCull.Add("RSRDEF51"); // visiable text recommended ship track

            SymbolsToCull.Add("DIRBOY");
        }

        public GlobePresenter Presenter { get; internal set; }
        public ENCAreaCentre centroid { get; internal set; }
        public Feature Feature { get; internal set; }
        public SymbolPresenter SymbolPresenter { get; internal set; }
        public IGISView GISView { get; internal set; }

        public bool IsVisible()
        {
            var value = (Drasavo.IO.SHP.Shape)Feature.GetTag("SHAPETAG", null);
            bool showHidden = true;

            List<ENCSymbol> symbols = SymbolPresenter.Symbols.ToList();
            for (int z = 0; z < symbols.Count; z++)
            {
                // GetVisible is given the view bounds of the presenter's current rendering
                // context, and may change showHidden through ref on any pass.
                foreach (var p in centroid.GetVisible(Presenter.RenderingContext.viewBounds, ref showHidden))
                {
                    ENCSymbol symbol = symbols[z];

                    bool cull = false;

                    foreach (var name in SymbolsToCull)
                    {
                        if (symbol.symbolName.Contains(name))
                        {
                            cull = true;
                            break;
                        }
                    }

                }


            }

            return true;
        }

        public void ApplyTransform(Transforms t, SKPoint placement, Contours g)
        {

        }
    }
}
