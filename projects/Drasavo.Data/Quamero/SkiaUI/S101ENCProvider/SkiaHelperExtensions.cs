/*
 * Builds, caches and hands out SkiaSharp paints, pictures, symbol geometry and complex line pens
 * for drawing S-101 portrayal, resolving each catalogue key in the S-101 portrayal catalogue first
 * and then in the S-100 portrayal catalogues held by the database manager. GetSymbol loads and
 * caches a Symbol, GetPaths turns its SVG geometries into SkiaSymbolPath lists stored back on that
 * Symbol, and area fill brushes, symbol pictures and complex line styles are all built from those
 * lists. Colours come from palette tokens, or from hex strings for text points. Most results are
 * kept in string-keyed caches that ClearCaches empties and disposes. Most lookup and build
 * failures are passed to ExceptionHandler and give null or a fallback colour instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using SkiaSharp;
using Quamero.Data.S100;
using Quamero.Data.S100.Portrayal_Catalogue;
using Quamero.Data.S100.S101;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Drasavo.Data.Media;
using Drasavo.Data.General;

namespace Quamero.SkiaUI.S101ENCProvider
{
    /// <summary>
    /// Shared rendering helper that also serves as the text renderer installed into
    /// S101SkiaExtension by the constructor.
    /// </summary>
    public class SkiaHelperExtensions : ITextRendering
    {
        /// <summary>
        /// Pictures from GetSkiaPicture, keyed by symbol reference. It is filled only when no
        /// override paint is given, and it can hold null entries for keys that could not be built.
        /// </summary>
        public Dictionary<string, SKPicture> PictureCache { get; set; } = new Dictionary<string, SKPicture>();
        /// <summary>
        /// Symbols that have already had LoadFromFile run, keyed by symbol reference. ClearCaches
        /// empties it without disposing anything, because Symbol objects come from the catalogues.
        /// </summary>
        public Dictionary<string, Symbol> SymbolCache { get; set; } = new Dictionary<string, Symbol>();
        /// <summary>
        /// Fill paints from GetColourFill, keyed by the whole token string plus the parsed
        /// transparency, for example "X,0.5_0.5".
        /// </summary>
        public ConcurrentDictionary<string, SKPaint> SolidColourBrushCache { get; set; } = new ConcurrentDictionary<string, SKPaint>();
        /// <summary>
        /// Paints whose shader repeats a picture of an area fill symbol, keyed by the area fill
        /// name. Only brushes that were fully built are stored.
        /// </summary>
        public ConcurrentDictionary<string, SKPaint> AreaFillBrushCache { get; set; } = new ConcurrentDictionary<string, SKPaint>();
        /// <summary>
        /// Stroke paints from the command overload of GetSimpleLineStyle, keyed by the command
        /// parameters plus a "_Dash(...)" suffix when intervals are given.
        /// </summary>
        public ConcurrentDictionary<string, SKPaint> SimpleLineStylePenCache { get; set; } = new ConcurrentDictionary<string, SKPaint>();
        /// <summary>
        /// Complex line pattern definitions keyed by line style name. ClearCaches disposes each one
        /// before clearing.
        /// </summary>
        public ConcurrentDictionary<string, SkiaComplexLineStyle> ComplexLineStylePenCache { get; set; } = new ConcurrentDictionary<string, SkiaComplexLineStyle>();

        /// <summary>
        /// Created on first use and then shared, so callers should not dispose or modify it. The
        /// same holds for alarmBrush.
        /// </summary>
        private SKPaint alarmPen;
        private SKPaint alarmBrush;
        private SkiaGlobeObjectPresenter featureHighlightPresenter;
        /// <summary>
        /// Despite its name, holds the black fill paint returned by GetDefaultBrush.
        /// </summary>
        private SKPaint pen;
        private SKPaint defaultPen;

        private IGISView gisview;
        private readonly S100_DatabaseManager s100_DatabaseManager;
        /// <summary>
        /// Scale from symbol units applied to each S-57 ENCSymbol in GetSkiaS57Symbol, so those
        /// symbols come out at the same scale as the S-101 symbols.
        /// </summary>
        private SKMatrix symbolMmScaler = SKMatrix.CreateScale(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor);

        /// <summary>
        /// The colour lookup and text rendering hooks are static, so the most recently constructed
        /// instance serves every S101SkiaExtension caller. gisview may be null, but
        /// RenderCurveComplex needs it.
        /// </summary>
        public SkiaHelperExtensions(S100_DatabaseManager s100_DatabaseManager, IGISView gisview = null)
        {
            this.s100_DatabaseManager = s100_DatabaseManager;
            S101SkiaExtension.OnGetColourFromToken = GetColourFromToken;
            S101SkiaExtension.TextRendering = this;
            this.gisview = gisview;
        }

        public IGISView Gisview
        {
            get { return gisview; }
        }

        public S100_DatabaseManager S100_DatabaseManager
        {
            get { return s100_DatabaseManager; }
        }

        public S100CatalogueManager S100CatalogueManager
        {
            get { return S100_DatabaseManager.S100CatalogueManager; }
        }

        public S101CatalogueManager S101CatalogueManager
        {
            get { return S100_DatabaseManager.S101CatalogueManager; }
        }

        public Quamero.Data.S101.Portrayal_Catalogue.S101PortrayalCatalogue S101PortrayalCatalogue
        {
            get { return S101CatalogueManager.S101PortrayalCatalogue; }
        }

        //
        // Colours
        public static byte GetAlpha(int transparency = 70)
        {
            // Turns a transparency percentage (expected range 0 to 100) into an alpha byte,
            // truncating the result: 0 gives 255, the default 70 gives 76, 80 gives 51, and 100
            // gives 0.
            return (byte)(2.5500000000000003 * (100 - transparency));
        }

        /// <summary>
        /// Lazily creates one black fill paint and returns the same instance on every call.
        /// </summary>
        public SKPaint GetDefaultBrush()
        {
            if (pen == null)
            {
                pen = new SKPaint { Color = SKColors.Black, IsStroke = false };
            }
            return pen;
        }

        /// <summary>
        /// The token may carry an opacity after a comma. For "X,0.5" the colour token is "X" and
        /// the alpha is (byte)(0.5*255) = 127. A bare "X" keeps the default of 1 and gives alpha
        /// 255.
        /// </summary>
        public SKPaint GetColourFill(string token)
        {
            var splitToken = token.Split(",".ToCharArray());
            double transparancy = 1;
            if (splitToken.Count() > 1) {
                // If the second part does not parse, TryParse leaves transparancy at 0, so the
                // cached paint is fully transparent.
                double.TryParse(splitToken[1].ToLower(), NumberStyles.Number, CultureInfo.InvariantCulture, out transparancy);
            }
            string cacheKey = string.Format("{0}_{1}", token, transparancy);
            SKPaint pen;
            if (SolidColourBrushCache.TryGetValue(cacheKey, out pen))
            {
                return pen;
            }

            // The double argument selects the private GetColourFromToken overload, which applies
            // the alpha and falls back to white. The public overload would give opaque black
            // instead.
            pen = new SKPaint()
            {
                Color = GetColourFromToken(splitToken[0], transparancy),
                IsStroke = false,
            };

            SolidColourBrushCache[cacheKey] = pen;
            return pen;
        }

        /// <summary>
        /// Search order is the S-101 catalogue first, then each S-100 catalogue in dictionary
        /// order, and the first match wins. Returns null when no catalogue has the key or a lookup
        /// throws.
        /// </summary>
        private AreaFill GetAreaFillFromPortrayal(string key)
        {
            AreaFill areaFill = null;
            try {
                if (!S101PortrayalCatalogue.AreaFills.TryGetValue(key, out areaFill))
                {
                    foreach (S100PortrayalCatalogue catalogue in S100CatalogueManager.PortrayalCatalogueDictionary.Values)
                    {
                        if (catalogue.AreaFills.TryGetValue(key, out areaFill)) {
                            break;
                        }
                    }
                }
            } catch(Exception ex) {
                new ExceptionHandler(ex);
            }
            return areaFill;
        }

        /// <summary>
        /// Returns null for an empty key, or when the fill has no symbol, no symbol box or fails to
        /// build. Failures are not cached, so they are attempted again on every call. Cached
        /// brushes are shared and are disposed by ClearCaches.
        /// </summary>
        public SKPaint GetAreaFill(string key)
        {
            SKPaint brush = null;
            if (!string.IsNullOrEmpty(key)) {
                if (AreaFillBrushCache.TryGetValue(key, out brush)) {
                    return brush;
                }
                try
                {
                    AreaFill areaFill = GetAreaFillFromPortrayal(key);
                    if (areaFill.SymbolFill != null)
                    {
                        string symbolRef = areaFill.SymbolFill.SymbolReference;
                        Symbol symbol = GetSymbol(symbolRef);
                        if (symbol != null)
                        {
                            // The first Rect in the symbol SVG is taken as the symbol box, and its
                            // x and y become the origin of the tile.
                            Rect symbolViewBox = symbol.Svg.Rects.FirstOrDefault();
                            if (symbolViewBox != null)
                            {
                                SkiaSymbol skiaSymbol = GetSkiaSymbol(symbolRef);
                                brush = new SKPaint();

                                SKPoint point1 = new SKPoint(areaFill.SymbolFill.V1.x, areaFill.SymbolFill.V1.y);
                                SKPoint point2 = new SKPoint(areaFill.SymbolFill.V2.x, areaFill.SymbolFill.V2.y);
                                SKMatrix scale = SKMatrix.CreateScale(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor);

                                // Tile size comes from the fill vectors. Example: box at (-2,-2)
                                // with width 4, V1=(6,0), V2=(3,3) gives width max(6, 4+3) = 7 and
                                // height 3*2 = 6, so the bounds are (-2,-2,5,4) before scaling.
                                var width = Math.Max(point1.X, symbolViewBox.width + point2.X);
                                var height = point2.Y * 2;
                                SKRect symbolBound = new SKRect(symbolViewBox.x, symbolViewBox.y, symbolViewBox.x + width, symbolViewBox.y + height);
                                // Recording into the scaled rectangle makes the picture cull rect
                                // the repeat cell that SKShader.CreatePicture tiles.
                                SKRect scaledDest = scale.MapRect(symbolBound);

                                using (var r = new SKPictureRecorder())
                                {
                                    using (var cr = r.BeginRecording(scaledDest))
                                    {
                                        // Each symbol path is drawn twice in one tile: once in
                                        // place and once shifted by V2. Repeating the tile then
                                        // gives offset rows of symbols.
                                        foreach (var symbolPath in skiaSymbol.Paths) {
                                            using(var path = new SKPath())
                                            using (var rightPath = new SKPath(symbolPath.SKPath))
                                            using (var leftPath = new SKPath(symbolPath.SKPath))
                                            using (var paint = symbolPath.SKPaint.Clone()) {
                                                // Translating by minus the box origin and then
                                                // adding back at the box origin leaves this copy
                                                // where the symbol defines it.
                                                rightPath.Transform(SKMatrix.CreateTranslation(-symbolViewBox.x, -symbolViewBox.y));
                                                path.AddPath(rightPath, symbolViewBox.x, symbolViewBox.y);
                                                path.AddPath(leftPath, point2.X, point2.Y);
                                                path.Transform(scale);
                                                // Stroke widths are scaled together with the
                                                // geometry so that line weight stays in proportion
                                                // to the symbol.
                                                paint.StrokeWidth *= SkiaSymbol.ScaleFactor;
                                                cr.DrawPath(path, paint);
                                          }
                                        }

                                        using (var p = r.EndRecording()) {
                                            // Repeat on both axes tiles the recorded picture over
                                            // whatever area is filled with this brush.
                                            brush.Shader = SKShader.CreatePicture(p, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);
                                        }
                                        AreaFillBrushCache[key] = brush;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    new ExceptionHandler(ex);
                }
            }

            return brush;
        }

        /// <summary>
        /// Looks the token up in the active palette of the S-101 colour profile, then in every
        /// colour profile of each S-100 catalogue. The result is always opaque. Returns black for
        /// blank or unknown tokens or when a lookup throws.
        /// </summary>
        public SKColor GetColourFromToken(string token)
        {
            SKColor skcolour = new SKColor(0, 0, 0);
            try
            {
                if (!string.IsNullOrWhiteSpace(token))
                {
                    PaletteItem paletteItem;
                    var colourPallet = S101PortrayalCatalogue.S101ENCDisplayOptions.ColourPallete;
                    // The palette id comes from the current S-101 display options, so the same
                    // token resolves to different colours when the selected palette changes.
                    if (S101PortrayalCatalogue.ColourProfile.Pallets[colourPallet.Id].Items.TryGetValue(token, out paletteItem))
                    {
                        skcolour = new SKColor(paletteItem.SRGB.Red, paletteItem.SRGB.Green, paletteItem.SRGB.Blue);
                        return skcolour;
                    }

                    foreach (var item in S100CatalogueManager.PortrayalCatalogueDictionary.Values)
                    {
                        foreach (var profile in item.ColourProfiles.Keys)
                        {
                            if (item.ColourProfiles[profile].Pallets[colourPallet.Id].Items.TryGetValue(token, out paletteItem))
                            {
                                skcolour = new SKColor(paletteItem.SRGB.Red, paletteItem.SRGB.Green, paletteItem.SRGB.Blue);
                                return skcolour;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return skcolour;
        }

        /// <summary>
        /// Shared alarm outline created once. Callers must not dispose it.
        /// </summary>
        public SKPaint GetAlarmPen() {
            if (alarmPen == null) {
                alarmPen = CreateAlarmPen();
            }
            return alarmPen;
        }

        public SKPaint GetAlarmBrush() {
            if (alarmBrush == null) {
                alarmBrush = CreateAlarmAreaBrush();
            }
            return alarmBrush;
        }

        /// <summary>
        /// Each call returns a new paint that the caller owns. GetAlpha(80) gives alpha 51, roughly
        /// 20 % opaque yellow.
        /// </summary>
        public SKPaint CreateSafetyZoneBrush()
        {
            return new SKPaint {
                Color = SKColors.Yellow.WithAlpha(GetAlpha(80)),
            };
        }

        /// <summary>
        /// New red fill at alpha 51 from GetAlpha(80). The caller owns it, and GetAlarmBrush keeps
        /// one of these as a shared instance.
        /// </summary>
        public SKPaint CreateAlarmAreaBrush()
        {
            return new SKPaint {
                Color = SKColors.Red.WithAlpha(GetAlpha(80)),
                IsStroke = false,
            };
        }

        public SKPaint CreateAlarmPen()
        {
            return new SKPaint {
                Color = SKColors.Red,
                IsStroke = true,
                StrokeWidth = 3,
            };
        }

        /// <summary>
        /// Black stroke, 6 wide. When the 3-wide yellow stroke from CreateIWarningInnerPen is drawn
        /// over it along the same path, a black edge shows on each side.
        /// </summary>
        public SKPaint CreateWarningOuterPen()
        {
            return new SKPaint {
                Color = SKColors.Black,
                IsStroke = true,
                StrokeWidth = 6,
            };
        }

        public SKPaint CreateIWarningInnerPen()
        {
            return new SKPaint {
                Color = SKColors.Yellow,
                IsStroke = true,
                StrokeWidth = 3,
            };
        }

        /// <summary>
        /// Translucent cyan fill at alpha 51, used with CreateHighlightPen to build the highlight
        /// presenter.
        /// </summary>
        public SKPaint CreateHighlightBrush()
        {
            return new SKPaint {
                Color = SKColors.Cyan.WithAlpha(GetAlpha(80)),
            };
        }

        public SKPaint CreateHighlightPen()
        {
            return new SKPaint {
                Color = SKColors.Cyan,
                IsStroke = true,
                StrokeWidth = 3,
            };
        }

        /// <summary>
        /// Built once from a new highlight brush and pen, and then reused for every highlight.
        /// </summary>
        public SkiaGlobeObjectPresenter FeatureHighlightPresenter {
            get {
                if (featureHighlightPresenter == null) {
                    featureHighlightPresenter = new SkiaGlobeObjectPresenter(CreateHighlightBrush(), CreateHighlightPen());
                }
                return featureHighlightPresenter;
            }
        }

        /// <summary>
        /// Lazily created shared red stroke, 3 wide.
        /// </summary>
        public SKPaint GetDefaultPen()
        {
            if (defaultPen == null)
            {
                defaultPen = new SKPaint { Color = SKColors.Red, IsStroke = true, StrokeWidth = 3 };
            }
            return defaultPen;
        }

        /// <summary>
        /// ParametersList is read as index 1 dash length, index 2 width, index 3 colour token.
        /// Example: intervals {4,2} add "_Dash(4,2)" to the cache key, so the same command with and
        /// without dashes gives separate pens.
        /// </summary>
        public SKPaint GetSimpleLineStyle(LineStyleCommand command, float[] intervals = null)
        {
            SKPaint pen;

            string dashes = string.Empty;
            if (intervals != null)
            {
                dashes = "_Dash(";
                try
                {
                    for (int i = 0; i < intervals.Length; i++)
                    {
                        dashes += intervals[i].ToString();
                        if (i < intervals.Length - 1) dashes += ",";
                    }
                    dashes += ")";
                }
                catch
                {
                }
            }

            // Intervals are part of the key because the pens differ only in their path effect.
            string cacheKey = command.Parameters + dashes;

            if (SimpleLineStylePenCache.TryGetValue(cacheKey, out pen))
            {
                return pen;
            }           

            pen = new SKPaint();
            var splitCommand = command.ParametersList;
            string dashLength = splitCommand[1];
            string lineWidth = splitCommand[2];
            string skColourToken = splitCommand[3];

            // The public colour overload is used here, so the pen is opaque and falls back to
            // black.
            SKColor skColour = GetColourFromToken(skColourToken);
            pen.Color = skColour;
            pen.IsStroke = true;
            pen.IsAntialias = true;

            float w;
            // Width is scaled into drawing units. If it fails to parse, the paint keeps its
            // default stroke width.
            if (float.TryParse(lineWidth, NumberStyles.Number, CultureInfo.InvariantCulture, out w)){
                pen.StrokeWidth = w * SkiaSymbol.ScaleFactor;
            }

            float d;
            // Dashing happens only when intervals are supplied. The intervals are used as given,
            // and the parsed dash length, scaled, becomes the dash phase.
            if (!string.IsNullOrEmpty(dashLength) && intervals != null && float.TryParse(dashLength, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                pen.PathEffect = SKPathEffect.CreateDash(intervals, d * SkiaSymbol.ScaleFactor);
            }

            SimpleLineStylePenCache[cacheKey] = pen;
            return pen;
        }

        /// <summary>
        /// Not cached: a new paint is returned for the caller to own. Pen width and every dash
        /// interval are multiplied by ScaleFactor, and the dash starts at phase 0.
        /// </summary>
        public SKPaint GetSimpleLineStyle(S100_LineStyle style)
        {
            SKPaint pen = new SKPaint();
            SKColor skColour = GetColourFromToken(style.Pen.Colour);
            pen.Color = skColour;
            pen.IsStroke = true;
            pen.IsAntialias = true;
            pen.StrokeWidth = style.Pen.Width * SkiaSymbol.ScaleFactor;

            if (style.Dash != null) {
                float[] intervals = new float[style.Dash.Intervals.Length];
                for (int i = 0; i < intervals.Length; i++) {
                    intervals[i] = style.Dash.Intervals[i] * SkiaSymbol.ScaleFactor;
                }
                pen.PathEffect = SKPathEffect.CreateDash(intervals, 0);
            }

            return pen;
        }

        /// <summary>
        /// Colour comes from a hex string rather than a palette token, and red "#FF0000" is used
        /// when it is empty. Transparency works as an opacity fraction, so 1 gives alpha 255.
        /// </summary>
        public SKPaint GetTextStyle(S100_TextPoint textPoint) {
            SKPaint textPen = new SKPaint();
            string colourCode = textPoint.ForeGround.Color;
            if (string.IsNullOrEmpty(colourCode)) colourCode = "#FF0000";
            // A transparency of 0 is written back into the text point as 1, so the caller's object
            // is changed and the text stays visible.
            if (textPoint.ForeGround.Transparency == 0) textPoint.ForeGround.Transparency = 1;
            textPen.Color = GetColourFromRGB(colourCode, textPoint.ForeGround.Transparency);
            return textPen;
        }

        /// <summary>
        /// Builds a pattern from the named line style: a stroke paint, each referenced symbol's
        /// paths stored under its position along the line, and one path per dash. SourceRect and
        /// DestRect grow to cover all of them. Only fully built styles are cached.
        /// </summary>
        public SkiaComplexLineStyle GetComplexLineStyle(string key)
        {
            SkiaComplexLineStyle complexLinePen = null;

            if (ComplexLineStylePenCache.TryGetValue(key, out complexLinePen))
            {
                return complexLinePen;
            }

            try
            {
                LineStyle lineStyle = GetLineStyle(key);
                if (lineStyle != null)
                {
                    complexLinePen = new SkiaComplexLineStyle();
                    complexLinePen.IntervalLength = lineStyle.IntervalLength;
                    // The stroke width is taken as given here, and RenderCurveComplex scales the
                    // whole pattern later.
                    complexLinePen.SKPaint = new SKPaint() { Color = GetColourFromToken(lineStyle.Stroke.Colour), Style = SKPaintStyle.Stroke, StrokeWidth = lineStyle.Stroke.Width };

                    foreach (var symbolRef in lineStyle.SymbolReferences)
                    {
                        float pos = symbolRef.Position;
                        Symbol symbol = GetSymbol(symbolRef.Reference);

                        for (int i = 0; i < symbol.Svg.Rects.Count; i++)
                        {
                            var rect = symbol.Svg.Rects[i];
                            if (rect != null)
                            {
                                SKRect r = new SKRect(rect.x, rect.y, rect.x + rect.width, rect.y + rect.height);
                                // Shifting the symbol's rects by its position along x puts each
                                // symbol's boxes where it sits in the pattern.
                                r = SKMatrix.CreateTranslation(pos, 0).MapRect(r);
                                // Rects with the "symbolBox layout" class extend the source area,
                                // and rects with "svgBox layout" extend the destination area.
                                // Other rects do not affect either.
                                if (rect.Class.Contains("symbolBox layout"))
                                {
                                    complexLinePen.SourceRect = SKRect.Union(complexLinePen.SourceRect, r);
                                }
                                else if (rect.Class.Contains("svgBox layout"))
                                {
                                    complexLinePen.DestRect = SKRect.Union(complexLinePen.DestRect, r);
                                }
                            }
                        }
                        var paths = GetPaths(symbol);
                        complexLinePen.SkiSymbolPaths.Add(pos, paths);
                    }

                    foreach (var dash in lineStyle.Dashes)
                    {
                        // Each dash is a horizontal segment on y = 0 from Start to Start+Length,
                        // so a dash at 2 with length 3 runs from x 2 to x 5.
                        SKPoint[] points = new SKPoint[2] { new SKPoint(dash.Start, 0), new SKPoint(dash.Start + dash.Length, 0) };
                        SKPath path = new SKPath();
                        path.AddPoly(points, false);
                        var tightBounds = path.ComputeTightBounds();
                        complexLinePen.SourceRect = SKRect.Union(complexLinePen.SourceRect, tightBounds);
                        complexLinePen.DestRect = SKRect.Union(complexLinePen.DestRect, tightBounds);
                        complexLinePen.Dashes.Add(path);
                    }

                    ComplexLineStylePenCache[key] = complexLinePen;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return complexLinePen;
        }

        /// <summary>
        /// Uses the same search order as area fills, with S-101 first and then each S-100
        /// catalogue. Returns null when none has the key.
        /// </summary>
        public LineStyle GetLineStyle(string key)
        {
            LineStyle lineStyle = null;
            try
            {
                if (!S101PortrayalCatalogue.LineStyles.TryGetValue(key, out lineStyle))
                {
                    foreach (S100PortrayalCatalogue catalogue in S100CatalogueManager.PortrayalCatalogueDictionary.Values)
                    {
                        if (catalogue.LineStyles.TryGetValue(key, out lineStyle))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) {
                new ExceptionHandler(ex);
            }
            return lineStyle;
        }

        /// <summary>
        /// Draws the pattern segment by segment between consecutive boundary points projected to
        /// pixels. It needs Gisview to be set. Curves with fewer than two points draw nothing, and
        /// any exception ends drawing silently.
        /// </summary>
        public void RenderCurveComplex(SKCanvas sKCanvas, GM_Curve curve, string style)
        {
            if (!string.IsNullOrEmpty(style))
            {
                try
                {
                    if (curve.Boundary.Count >= 2) {
                        // N boundary points give N-1 segments. For example, 3 points draw segments
                        // 0 to 1 and 1 to 2.
                        for (int index = 0; index <= curve.Boundary.Count - 2; index++)
                        {
                            var p1 = Gisview.GetPixelPoint(curve.Boundary[index].AsGeogPosition.Point);
                            var p2 = Gisview.GetPixelPoint(curve.Boundary[index + 1].AsGeogPosition.Point);
                            SKPoint point1 = new SKPoint(p1.X, p1.Y);
                            SKPoint point2 = new SKPoint(p2.X, p2.Y);

                            SkiaComplexLinePen pen = null;

                            // Called once per segment. After the first call the style comes from
                            // ComplexLineStylePenCache.
                            SkiaComplexLineStyle complexLineStyle = GetComplexLineStyle(style);
                            {
                                using (pen = new SkiaComplexLinePen(complexLineStyle))
                                {
                                    SKMatrix rotationTransform = SKMatrix.CreateRotationDegrees((float)pen.RotationForPen(point1, point2) * -1);
                                    SKMatrix scaleTransform = SKMatrix.CreateScale(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor);
                                    SKMatrix translate = SKMatrix.CreateTranslation(point1.X, point1.Y);
                                    // With PostConcat the pattern is first rotated to the segment
                                    // direction, then scaled from symbol units, then moved to the
                                    // segment start. Changing this order would scale or rotate the
                                    // translation as well.
                                    rotationTransform = rotationTransform.PostConcat(scaleTransform);
                                    SKMatrix postTransform = rotationTransform.PostConcat(translate);
                                    pen.ApplyTransform(postTransform);

                                    using (SKPath path = new SKPath())
                                    {
                                        path.MoveTo(point1.X, point1.Y);
                                        path.LineTo(point2.X, point2.Y);
                                        if (pen != null)
                                        {
                                            sKCanvas.DrawPath(path, pen);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }
        //
        // Used for scaled symbols for border lines, area fills etc...
        // Returns a new instance to be disposable
        //
        public SkiaSymbol GetSkiaSymbol(string key)
        {

            // Returns null when the symbol is unknown. The Paths list is the one cached on the
            // Symbol by GetPaths, so wrappers for the same key share one list.
            SkiaSymbol skiaSymbol = new SkiaSymbol();
            Symbol symbol = GetSymbol(key);
            if (symbol == null) return null;

            skiaSymbol.Paths = GetPaths(symbol);
            return skiaSymbol;
        }

        /// <summary>
        /// Not cached. Each element of the S-57 theme symbol data is scaled by symbolMmScaler
        /// before being turned into pictures.
        /// </summary>
        public SkiaS57Symbol GetSkiaS57Symbol(string key)
        {
            SkiaS57Symbol skiaS57Symbol = new SkiaS57Symbol();
            List<ENCSymbol> list = new List<ENCSymbol>();
            foreach (var item in ENCTheme.SymbolData(key))
            {
                ENCSymbol iENCSymbol = new ENCSymbol(item);
                iENCSymbol.transform = symbolMmScaler;
                list.Add(iENCSymbol);
            }
            skiaS57Symbol.Pictures = SimpleSymbolPresenter.GetSKPicture(list);
            return skiaS57Symbol;
        }

        /// <summary>
        /// Clears the canvas, then draws the symbol so its bounds centre sits on the device clip
        /// centre. Example: clip (0,0,100,100) and bounds (-5,-5,5,5) give a translation of
        /// (50,50).
        /// </summary>
        public void CentreInCanvas(SKCanvas canvas, SKDrawable symbol, SKRect symbolBounds)
        {
            canvas.Clear();
            var clip = canvas.DeviceClipBounds;
            SKMatrix translate = SKMatrix.CreateTranslation(clip.MidX - symbolBounds.MidX, clip.MidY - symbolBounds.MidY);
            canvas.DrawDrawable(symbol, ref translate);
        }

        /// <summary>
        /// With overridePaint, only the last symbol path is drawn, in that paint, and the result is
        /// not cached. Without it, every path is drawn with its own paint and the result is cached.
        /// </summary>
        public SKPicture GetSkiaPicture(string key, SKPaint overridePaint = null)
        {
            SKPicture picture = null;
            if (overridePaint == null && PictureCache.TryGetValue(key, out picture))
            {
                return picture;
            }

            try
            {
                Symbol symbol = GetSymbol(key);
                if (symbol != null)
                {
                    ViewBox viewBox = symbol.Svg.ViewBox;

                    if (viewBox != null)
                    {
                        // Bounds are computed as x, y, width-x and height-y. For a viewBox at
                        // (-5,-5) with size 10 this gives (-5,-5,15,15).
                        SKRect bounds = new SKRect()
                        {
                            Top = viewBox.y,
                            Left = viewBox.x,
                            Bottom = (viewBox.height - viewBox.y),
                            Right = (viewBox.width - viewBox.x)
                        };

                        using (SKPictureRecorder recorder = new SKPictureRecorder())
                        using (SKCanvas canvas = recorder.BeginRecording(bounds))
                        {
                            SkiaSymbol symbolRender = GetSkiaSymbol(key);
                            if (overridePaint != null) {
                                var path = symbolRender.Paths.LastOrDefault();
                                canvas.DrawPath(path.SKPath, overridePaint);
                            } else {
                                foreach (var path in symbolRender.Paths)
                                {
                                    canvas.DrawPath(path.SKPath, path.SKPaint);
                                }
                            }

                            picture = recorder.EndRecording();
                        }
                    }
                }
                // This also runs when the symbol or viewBox is missing, so a null picture is
                // cached and later calls for that key return null straight away.
                if (overridePaint == null) {
                    PictureCache[key] = picture;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return picture;
        }

        /// <summary>
        /// Same drawing as GetSkiaPicture without an override, but the picture is never stored, so
        /// the caller owns and must dispose it.
        /// </summary>
        public SKPicture GetSkiaPictureNoCache(string key)
        {
            SKPicture picture = null;

            try
            {
                Symbol symbol = GetSymbol(key);
                if (symbol != null)
                {
                    ViewBox viewBox = symbol.Svg.ViewBox;

                    if (viewBox != null)
                    {
                        SKRect bounds = new SKRect()
                        {
                            Top = viewBox.y,
                            Left = viewBox.x,
                            Bottom = (viewBox.height - viewBox.y),
                            Right = (viewBox.width - viewBox.x)
                        };

                        using (SKPictureRecorder recorder = new SKPictureRecorder())
                        using (SKCanvas canvas = recorder.BeginRecording(bounds))
                        {
                            SkiaSymbol skiaSymbol = GetSkiaSymbol(key);
                            foreach (var path in skiaSymbol.Paths)
                            {
                                canvas.DrawPath(path.SKPath, path.SKPaint);
                            }

                            picture = recorder.EndRecording();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return picture;
        }

        /// <summary>
        /// Checks the cache first, then S-101, then each S-100 catalogue. LoadFromFile runs before
        /// the symbol is cached. Keys that are not found are not cached and are searched again on
        /// every call.
        /// </summary>
        public Symbol GetSymbol(string key)
        {
            Symbol symbol = null;
            if (SymbolCache.TryGetValue(key, out symbol))
            {
                return symbol;
            }

            try
            {
                if (!S101PortrayalCatalogue.Symbols.TryGetValue(key, out symbol))
                {
                    foreach (S100PortrayalCatalogue catalogue in S100CatalogueManager.PortrayalCatalogueDictionary.Values)
                    {
                        if (catalogue.Symbols.TryGetValue(key, out symbol))
                        {
                            break;
                        }
                    }
                }
                if (symbol != null)
                {
                    symbol.LoadFromFile();
                    SymbolCache[key] = symbol;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return symbol;
        }

        /// <summary>
        /// The text argument is replaced by the instruction's own text. Styles that are not
        /// S101TextDrawingInstruction draw nothing. The font size is doubled and the italic
        /// typeface is used.
        /// </summary>
        public void RenderText(string text, ITextStyle textStyle, SKCanvas sKCanvas, SKPoint point)
        {
            var s101TextInstruction = textStyle as S101TextDrawingInstruction;
            if (s101TextInstruction != null) {
                text = s101TextInstruction.GetText();
                if (!string.IsNullOrEmpty(text))
                {
                    SKColor skColour = GetColourFromToken(textStyle.GetFontColor());
                    string skFontFamily = textStyle.GetFontFamily();
                    int skfontSize = textStyle.GetFontSize() * 2;
                    using (SKPaint paint = new SKPaint { Color = skColour })
                    using (SKTypeface typeface = SKTypeface.FromFamilyName(skFontFamily, SKFontStyle.Italic))
                    using (SKFont font = new SKFont(typeface, skfontSize, scaleX: 1, skewX: 0))
                    {
                        sKCanvas.DrawText(text, point, font, paint);
                    }
                }
            }
        }

        /// <summary>
        /// Paints and pictures handed out earlier from these caches are disposed here, so callers
        /// must not keep using them afterwards. Symbols are only removed, not disposed.
        /// </summary>
        public void ClearCaches()
        {
            SymbolCache.Clear();
            ClearCache(SolidColourBrushCache);
            ClearCache(AreaFillBrushCache);
            ClearCache(SimpleLineStylePenCache);
            ClearCache(PictureCache);

            foreach (var item in ComplexLineStylePenCache.Values) {
                item.Dispose();
            }
            ComplexLineStylePenCache.Clear();
        }

        public void ClearCache(ConcurrentDictionary<string, SKPaint> cache)
        {
            foreach (var item in cache.Values) {
                item.Dispose();
            }
            cache.Clear();
        }

        /// <summary>
        /// Null-conditional dispose because PictureCache can hold null entries for keys that failed
        /// to build.
        /// </summary>
        public void ClearCache(Dictionary<string, SKPicture> cache)
        {
            foreach (var item in cache.Values) {
                item?.Dispose();
            }
            cache.Clear();
        }

        public void ClearCache(ConcurrentDictionary<string, SKPicture> cache)
        {
            foreach (var item in cache.Values) {
                item.Dispose();
            }
            cache.Clear();
        }

        /// <summary>
        /// Alpha is the transparency fraction times 255, truncated: 1.0 gives 255 and 0.5 gives
        /// 127. Unlike the public overload, the fallback is opaque white.
        /// </summary>
        private SKColor GetColourFromToken(string token, double transparency = 1.0)
        {
            SKColor skcolour = new SKColor(255, 255, 255);
            try
            {
                PaletteItem paletteItem;
                var colourPallet = S101PortrayalCatalogue.S101ENCDisplayOptions.ColourPallete;
                if (S101PortrayalCatalogue.ColourProfile.Pallets[colourPallet.Id].Items.TryGetValue(token, out paletteItem))
                {
                    skcolour = new SKColor(paletteItem.SRGB.Red, paletteItem.SRGB.Green, paletteItem.SRGB.Blue, (byte)((transparency) * 255));
                    return skcolour;
                }

                foreach (var item in S100CatalogueManager.PortrayalCatalogueDictionary.Values)
                {
                    foreach (var profile in item.ColourProfiles.Keys)
                    {
                        if (item.ColourProfiles[profile].Pallets[colourPallet.Id].Items.TryGetValue(token, out paletteItem))
                        {
                            skcolour = new SKColor(paletteItem.SRGB.Red, paletteItem.SRGB.Green, paletteItem.SRGB.Blue, (byte)((transparency) * 255));
                            return skcolour;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return skcolour;
        }

        /// <summary>
        /// Parses a hex colour and replaces its alpha with the given fraction. For example,
        /// "#FF0000" with 0.5 gives (255,0,0,127).
        /// </summary>
        private SKColor GetColourFromRGB(string token, double transparency = 1.0)
        {
            SKColor skcolour = new SKColor(255, 255, 255);

            try
            {
                SKColor.TryParse(token, out skcolour);
                skcolour = new SKColor(skcolour.Red, skcolour.Green, skcolour.Blue, (byte)((transparency) * 255));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return skcolour;
        }

        /// <summary>
        /// Converts the symbol's SVG paths, circles and rects, in their drawing order, into Skia
        /// paths with paints taken from their classes. The list is cached on symbol.Paths. A
        /// geometry that fails to convert is reported and skipped.
        /// </summary>
        private List<SkiaSymbolPath> GetPaths(Symbol symbol)
        {
            if (symbol == null) return new List<SkiaSymbolPath>();

            // Later calls return the list stored by an earlier call, so paths and paints are built
            // once for each Symbol.
            if (symbol.Paths != null)
            {
                return (List<SkiaSymbolPath>)symbol.Paths;
            }

            List<SkiaSymbolPath> paths = new List<SkiaSymbolPath>();
            for (int i = 0; i < symbol.Svg.GeometriesOrdered.Count; i++)
            {
                var item = symbol.Svg.GeometriesOrdered[i];
                SymbolPath symbolPath = item as SymbolPath;
                if (symbolPath != null)
                {
                    try
                    {

                        SkiaSymbolPath skiaSymbolPath = new SkiaSymbolPath();
                        var skpath = SKPath.ParseSvgPathData(symbolPath.d);
                        // The evenodd rule makes inner subpaths cut holes. Otherwise Skia's
                        // default winding fill is used.
                        if (symbolPath.FillRule == "evenodd") {
                            skpath.FillType = SKPathFillType.EvenOdd;
                        }
                        skiaSymbolPath.SKPath = skpath;
                        skiaSymbolPath.SKPaint = GetSkiaPaint(symbolPath.Class, symbolPath.FillOpacity, symbolPath.StrokeWidth);
                        paths.Add(skiaSymbolPath);
                    }
                    catch (Exception ex) {
                        new ExceptionHandler(ex);
                    }
                }
                Circle symbolCircle = item as Circle;
                if (symbolCircle != null)
                {
                    try
                    {
                        SkiaSymbolPath skiaSymbolPath = new SkiaSymbolPath();
                        SKPath circlePath = new SKPath();
                        circlePath.AddCircle(symbolCircle.cx, symbolCircle.cy, symbolCircle.r);
                        skiaSymbolPath.SKPath = circlePath;
                        skiaSymbolPath.SKPaint = GetSkiaPaint(symbolCircle.Class, symbolCircle.FillOpacity, symbolCircle.StrokeWidth);
                        paths.Add(skiaSymbolPath);
                    }
                    catch (Exception ex) {
                        new ExceptionHandler(ex);
                    }
                }
                // Layout rects also become paths. Their classes hold no colour tokens, so their
                // paint stays transparent.
                Rect symbolRect = item as Rect;
                if (symbolRect != null)
                {
                    try
                    {
                        SkiaSymbolPath skiaSymbolPath = new SkiaSymbolPath();
                        SKPath rectPath = new SKPath();
                        rectPath.AddRect(new SKRect(symbolRect.x, symbolRect.y, symbolRect.x + symbolRect.width, symbolRect.y + symbolRect.height));
                        skiaSymbolPath.SKPath = rectPath;
                        skiaSymbolPath.SKPaint = GetSkiaPaint(symbolRect.Class, symbolRect.FillOpacity, symbolRect.StrokeWidth);
                        paths.Add(skiaSymbolPath);
                    }
                    catch (Exception ex) {
                        new ExceptionHandler(ex);
                    }
                }
                symbol.Paths = paths;
            }
            return paths;
        }

        /// <summary>
        /// Starts from a transparent, anti-aliased paint, then applies class tokens in order, so a
        /// later colour class overrides an earlier one. For example, class "sXXXXX" gives a stroke
        /// coloured by token "XXXXX".
        /// </summary>
        private SKPaint GetSkiaPaint(string classesStr, float fillOpacity, float strokeWidth)
        {
            // pivotPoint - move point
            // symbolBox - coordinate to use for spatial transform
            SKPaint paint = new SKPaint() { Color = SKColors.Transparent, IsAntialias = true, StrokeWidth = strokeWidth };

            if (!string.IsNullOrEmpty(classesStr))
            {
                var classes = classesStr.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                List<string> nonColourToken = new List<string>() { "layout", "symbolBox", "svgBox", "pivotPoint" };

                // Layout marker classes carry no colour, so they are excluded before tokens are
                // interpreted.
                var colourClaseses = classes.Where(c => !nonColourToken.Contains(c));
                foreach (var prop in colourClaseses)
                {
                    if (prop == "sl")
                    {
                        paint.StrokeCap = SKStrokeCap.Round;
                        paint.StrokeJoin = SKStrokeJoin.Round;
                        continue;
                    }
                    else if (prop.Length >= 5)
                    {
                        string colourStr = prop.Substring(1);

                        // With only one argument, C# chooses the public colour overload, so
                        // strokes are opaque with a black fallback.
                        if (prop.StartsWith("s"))
                        {
                            paint.Style = SKPaintStyle.Stroke;
                            paint.Color = GetColourFromToken(colourStr);
                            continue;
                        }

                        //
                        // opacity is 0.5, spec has 0.xx numbers, but portrayal has transparency css values?
                        // In the end this causes areaFills from symbols to be see through and the outline to be solid
                        // lifting or removing the transparency of the areaFill can see the detail of how it should be
                        // also can cause issues depening on the render order of the areaFill and the plain border.
                        //

                        if (prop.StartsWith("f"))
                        {
                            // Fills use the private overload with fillOpacity as the alpha
                            // fraction.
                            paint.Style = SKPaintStyle.Fill;
                            paint.Color = GetColourFromToken(colourStr, fillOpacity);
                            continue;
                        }
                    }
                }
            }
            return paint;
        }

        /// <summary>
        /// Unions newClip minus each path. For paths A and B the result is (C-A) ∪ (C-B), which is
        /// C-(A∩B). Every path in the set is disposed while it is used, and an empty set gives an
        /// empty path.
        /// </summary>
        public SKPath CombineClippedAreas(HashSet<SKPath> paths, SKPath newClip)
        {
            var clippedPath = new SKPath();
            foreach (var path in paths) {
                using (path) {
                    using (var clippedNewClip = newClip.Op(path, SKPathOp.Difference)) {
                        clippedPath = clippedPath.Op(clippedNewClip, SKPathOp.Union);
                    }
                }
            }
            return clippedPath;
        }
    }
}
