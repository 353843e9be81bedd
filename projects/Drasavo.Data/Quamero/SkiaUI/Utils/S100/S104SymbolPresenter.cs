/*
 * Renders single S-104 points either as a height label or as a fixed tide symbol, depending on
 * ShowReadings.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.S100
{
    public class S104SymbolPresenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter
    {
        /// <summary>
        /// Symbol shown for a reading when heights are not displayed.
        /// </summary>
        private SkiaSymbol skiaSymbol;

        private readonly SkiaHelperExtensions skiaHelper;

        /// <summary>
        /// Paint used for the text display of the height.
        /// </summary>
        public SKPaint Paint { get; set; } = new SKPaint { IsAntialias = true };

        /// <summary>
        /// The base starts with an always-visible query, which is then replaced by
        /// AggregateVisibility, so visibility depends on the checks added through AddVisibility.
        /// </summary>
        public S104SymbolPresenter(SkiaHelperExtensions skiaHelper) : base(new VisibilityQuery(AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            this.VisibilityCheck = new VisibilityQuery(AggregateVisibility);
        }
        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        public bool ShowReadings { get; set; }

        public SkiaSymbol SkiaSymbol
        {
            get
            {
                if (skiaSymbol == null)
                {
                    // The symbol is fetched from the helper on first use and reused afterwards.
                    skiaSymbol = skiaHelper.GetSkiaSymbol("TIDEHT01");
                }
                return skiaSymbol;
            }
        }

        public void AddVisibility(VisibilityQuery check)
        {
            visibilityChecks.Add(check);
        }

        public void RenderToLayer(TextPoint point, RenderingResult result)
        {
            var convert = PointAdapter.Convert(point.Projected.X, point.Projected.Y);
            if (ShowReadings)
            {
                // Text that does not parse as a number draws nothing; a value such as 1.234 is
                // shown as "1.23m" at size 16.
                if (double.TryParse(point.Text, out double val))
                {
                    TextRendering text = new TextRendering(string.Format("{0:F2}m", val), convert, Paint, 16, null);
                    result.AddRendering(text);
                }
            }
            else
            {
                S100SymbolRendering sr = new S100SymbolRendering(SkiaSymbol, convert);
                result.AddRendering(sr);
            }
        }



        /// <summary>
        /// All checks must pass; with no checks added, All returns true and the points stay
        /// visible.
        /// </summary>
        protected bool AggregateVisibility() { return visibilityChecks.All(check => check()); }

        void IGlobeTextPointPresenter.RenderToLayer(PointCollection points, RenderingResult result)
        {
            // Only collections holding exactly one point are drawn, matching the one-point
            // collections S104LayerProvider builds per reading.
            if (points.PointCount == 1)
                RenderToLayer(points[0], result);
        }
    }
}
