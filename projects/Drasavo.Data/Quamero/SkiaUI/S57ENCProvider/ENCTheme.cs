/*
 * Central static theme store for chart drawing. It loads shared pen, symbol and pattern resource
 * sets and six theme dictionaries, keeps the active theme merged into Resources, and builds
 * SKPaint and SKPicture objects from that theme. Opaque brushes are rebuilt on each theme switch.
 * Transparent brush levels, pens, fill patterns and point-symbol pictures are built on first
 * request and cached in static dictionaries keyed by strings such as "CHGRF-25" or
 * "SOLD-2=t=CHBLK". Brush, Pattern and the pen methods return provider delegates, so the paint is
 * fetched at draw time. Setting ActiveTheme swaps the merged theme, rebuilds or clears every cache
 * in dependency order, then raises ThemeChanged.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

using Quamero.SkiaUI.S57ENCProvider.Themes;
using Quamero.SkiaUI.GlobeViewer;

using Drasavo.Data.S52;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Every member and cache is static and shared by all callers. A theme switch made through
    /// ActiveTheme therefore changes, from that moment on, what every pen provider returns and what
    /// every new brush, pattern or symbol request builds.
    /// </summary>
    public static class ENCTheme
    {
        /// <summary>
        /// Root dictionary into which the class merges one theme at a time. InitialiseThemes and
        /// the ActiveTheme setter each remove the outgoing theme before adding the next. It is
        /// public so code outside this class can resolve theme values through it.
        /// </summary>
        public static ResourceDictionary Resources = new ResourceDictionary();

        /// <summary>
        /// Theme dictionaries by name; for the built-in set the name is the file name passed to
        /// LoadTheme. Each theme has the four shared resource sets appended to its merged
        /// dictionaries, which is what lets ResourceOrAlias find ENC.pen, ENC.symbol and pattern
        /// keys through a theme.
        /// </summary>
        private static Dictionary<string, ResourceDictionary> themes = new Dictionary<string, ResourceDictionary>();
        /// <summary>
        /// Name of the merged theme. It must stay a key of themes, because most lookups index
        /// themes[currentTheme] directly and the dictionary indexer throws KeyNotFoundException for
        /// a missing key.
        /// </summary>
        private static string currentTheme = null;
        /// <summary>
        /// Starts at 243 and changes only when an activated theme supplies S52.theme.backlight. A
        /// theme without that key leaves the previous theme's value in place rather than restoring
        /// 243.
        /// </summary>
        private static int backlightLevel = 243;
        /// <summary>
        /// Pattern-set name for area fills. It forms the resource key ENC.pattern.&lt;key&gt; in
        /// CreatePatternBrush and the first segment of the patternCache key built in Pattern.
        /// </summary>
        private const string cAreaPattern = "pattern";
        /// <summary>
        /// Pattern-set name used by CreatePen when a pen ends up with no stroke colour; the tile
        /// geometry then comes from ENC.penpattern.&lt;penID&gt;.
        /// </summary>
        private const string cPenPattern = "penpattern";
        /// <summary>
        /// Raised by the ActiveTheme setter with the new theme name, only after brushes, pens,
        /// patterns and cached drawings have been rebuilt. Handlers that request paints again
        /// therefore get the new theme's values.
        /// </summary>
        public static event ThemeChangeEventHandler ThemeChanged;

        /// <summary>
        /// C# runs all static field initializers, in textual order, before this body. The caches,
        /// patternPenMap, penStrokeMap and stampSet already exist when LoadThemes calls
        /// InitialiseThemes.
        /// </summary>
        static ENCTheme()
        {
            // Must come before LoadThemes, because InitialiseThemes merges the four shared
            // resource sets loaded here into every theme.
            LoadResources();
            // Ends by calling InitialiseThemes, which builds pointSymbolMap. Symbol lookups are
            // only valid after this line has run.
            LoadThemes();
        }

        /// <summary>
        /// Replaces the whole theme set and resets every cache. On the first call, made from
        /// LoadThemes, themes is still the empty dictionary from its initializer, so nothing is
        /// removed from Resources. initialTheme must be a key of encThemes, since it is read
        /// through the dictionary indexer.
        /// </summary>
        public static void InitialiseThemes(Dictionary<string, ResourceDictionary> encThemes, string initialTheme)
        {
            // Takes the outgoing active theme out of Resources before the set is replaced.
            // Resources never ends up holding themes from two different sets.
            if (themes != null && themes.Count > 0)
            {
                Resources.MergedDictionaries.Remove(themes[currentTheme]);
            }

            // The caller's dictionary is copied, so later additions or removals in encThemes do
            // not change the loaded set.
            themes = new Dictionary<string, ResourceDictionary>(encThemes);
            // Appends the shared pen, symbol and pattern sets to each theme's merged dictionaries.
            // ResourceOrAlias searches these dictionaries in order and the first match wins, so
            // any dictionary the theme already merged is consulted before the shared sets.
            foreach (ResourceDictionary resource in themes.Values)
            {
                resource.MergedDictionaries.Add(symbolResources);
                resource.MergedDictionaries.Add(penResources);
                resource.MergedDictionaries.Add(encPatternResources);
                resource.MergedDictionaries.Add(aioPatternResources);
            }

            // The active theme is recorded before it is merged. The caches below start empty, and
            // CreateSymbolDefinitions only builds data, so nothing in this method reads a paint
            // from the theme.
            currentTheme = initialTheme;
            // Indexer lookup: an initialTheme that was not in encThemes throws
            // KeyNotFoundException at this point.
            ResourceDictionary theme = themes[currentTheme];
            Resources.MergedDictionaries.Add(theme);

            // The brush table starts empty. It is filled by RethemeBrushes, which runs from the
            // ActiveTheme setter; until then Brush finds no opaque entry for any key and returns
            // NullBrush.
            encBrushes = new Dictionary<string, ThemedBrush>();

            // Pattern and pen caches are replaced rather than rebuilt. Their entries are created
            // again on the next Pattern, ScaledPen, ComplexPen or ResourcePen request against the
            // new theme set.
            patternCache = new Dictionary<string, ThemedBrush>();
            penCache = new Dictionary<string, ThemedPen>();

            // The symbol path and picture caches are emptied as well.
            symbolPathCache = new Dictionary<string, List<SKPath>>();
            symbolDrawingCache = new Dictionary<string, SKPicture>();
            // Rebuilt here so every TranslateBy offset in pointSymbolMap is converted with the
            // mm-to-pixel scale in force at this call.
            CreateSymbolDefinitions();
        }

        /// <summary>
        /// Getting returns the merged theme name. Setting swaps the merged theme in Resources,
        /// rebuilds the theme-dependent caches, then notifies; the value must be a key of Themes.
        /// Setting the current name again still rebuilds everything and raises ThemeChanged.
        /// </summary>
        public static string ActiveTheme
        {
            get { return currentTheme; }

            set
            {
                // The current theme is removed before the next is added, so Resources holds a
                // single theme and its lookups cannot resolve to the old theme's values.
                ResourceDictionary cur = themes[currentTheme];
                Resources.MergedDictionaries.Remove(cur);
                currentTheme = value;

                // Indexer lookup: the new name must be one of the loaded theme names.
                ResourceDictionary next = themes[value];
                Resources.MergedDictionaries.Add(next);

                // Caches are rebuilt against the new theme before ThemeChanged fires, so handlers
                // never see paints from the previous theme.
                UpdateThemeDependent(next);
                // The event is copied to a local before the null test, so an unsubscribe between
                // the test and the call cannot leave a null delegate to invoke.
                var handler = ThemeChanged;
                if (handler != null) handler(currentTheme);
            }
        }

        /// <summary>
        /// Live key view of the themes dictionary. InitialiseThemes replaces that dictionary, so a
        /// view held across such a call keeps listing the old set.
        /// </summary>
        public static ICollection<string> Themes
        {
            get { return themes.Keys; }
        }

        /// <summary>
        /// Converts millimetres to pixels through SystemInfo.Primary. With the default argument of
        /// 1 it returns the pixel length of one millimetre. TranslateBy uses it to turn symbol
        /// offsets into pixel translations.
        /// </summary>
        public static double ScaleMMToPixel(double mm = 1)
        {
            return Quamero.SkiaUI.GlobeViewer.SystemInfo.Primary.MMToPixel(mm);
        }

        /// <summary>
        /// Matrix that maps the millimetre coordinates of resource paths and pattern rectangles
        /// into pixels. It is fetched from SystemInfo on every access, so CreatePatternBrush and
        /// CreateSymbolDrawing read it once into a local per build.
        /// </summary>
        public static SKMatrix TransformMMToPixel
        {
            get { return Quamero.SkiaUI.GlobeViewer.SystemInfo.Primary.TransformMMToPixel(); }
        }

        /// <summary>
        /// Read-only view of backlightLevel; UpdateThemeDependent sets that field from the active
        /// theme's S52.theme.backlight value.
        /// </summary>
        public static int BacklightLevel
        {
            get
            {
                return backlightLevel;
            }
        }

        /// <summary>
        /// Handed out as the BrushProvider when no brush exists, so callers that invoke the
        /// provider receive null. CreateSymbolDrawing checks for that null before filling a path.
        /// </summary>
        public static SKPaint NullBrush()
        {
            // "No brush" means to make no fill.
            return null;
        }

        /// <summary>
        /// Deferred accessor for a fill paint. Brush and Pattern return one bound to a cached
        /// ThemedBrush, so the paint is read when the provider is invoked, not when it is
        /// requested.
        /// </summary>
        public delegate SKPaint BrushProvider();

        /// <summary>
        /// Uses the enum member name as the brush key; for example S52Brush.NODTA becomes NODTA,
        /// the same name RethemeBrushes stores under NODTA-0.
        /// </summary>
        public static BrushProvider Brush(Drasavo.Data.S52.S52Brush brushID, int transparency = 0)
        {
            return Brush(brushID.ToString(), transparency);
        }

        /// <summary>
        /// Returns a provider for a named brush at a transparency from 0 (opaque) to 100. Opaque
        /// brushes come from RethemeBrushes. Every other level is derived once from the opaque
        /// colour and cached under its own key. An unknown key gives NullBrush rather than an
        /// error.
        /// </summary>
        public static BrushProvider Brush(string brushKey, int transparency = 0)
        {
            // Both ends are allowed: 0 and 100 pass, while -1 or 101 throw
            // ArgumentOutOfRangeException before any lookup.
            if (transparency > 100 || transparency < 0)
            {
                throw new ArgumentOutOfRangeException("transparency", transparency, "Transparency not in range [0, 100]");
            }

            // The cache key is the brush name, a dash and the level, e.g. CHGRF-25; the opaque
            // entry for the same brush is CHGRF-0. An empty brushKey yields -0, which
            // RethemeBrushes never stores because enum names are never empty, so it always ends in
            // NullBrush.
            var transparencyKey = brushKey + "-" + transparency.ToString();

            ThemedBrush themedBrush;
            // A hit returns at once. This includes the opaque case, since transparency 0 builds
            // the same key that RethemeBrushes stored.
            if (!encBrushes.TryGetValue(transparencyKey, out themedBrush))
            {
                // A derived level takes its colour from the opaque entry. Without that entry there
                // is nothing to derive from, and no derived entry is cached either.
                var opaqueKey = brushKey + "-0";
                ThemedBrush opaqueThemedBrush;
                if (!encBrushes.TryGetValue(opaqueKey, out opaqueThemedBrush))
                {
                    return NullBrush;
                }

                var newThemedBrush = new SKPaint();
                // Alpha is the opaque share of 255, truncated by the byte cast. Transparency 25
                // gives 2.55 * 75 = 191.25, stored as 191; 50 gives 127; 0 gives 255; 100 gives 0.
                byte alpha = (byte)(0xFF * 0.01 * (100 - transparency));
                // Only the colour, with its new alpha, is carried over. The new paint keeps
                // SKPaint defaults for style and every other setting instead of copying them from
                // the opaque paint.
                newThemedBrush.Color = opaqueThemedBrush.Brush.Color.WithAlpha(alpha);
                themedBrush = new ThemedBrush(newThemedBrush);
                // Stored beside the opaque entry. RethemeBrushes clears the whole table on a theme
                // switch, so derived levels are recomputed from the new theme's colours on their
                // next request.
                encBrushes[transparencyKey] = themedBrush;
            }

            // The returned delegate is bound to this ThemedBrush instance and reads its Brush
            // property each time it is invoked.
            return themedBrush.GetBrush;
        }

        /// <summary>
        /// Area pattern over a background given as an enum member; the member name becomes the
        /// background brush key.
        /// </summary>
        public static BrushProvider Pattern(string patternKey, Drasavo.Data.S52.S52Brush background)
        {
            return Pattern(cAreaPattern, patternKey, background.ToString());
        }

        /// <summary>
        /// Area pattern with an optional background brush key. Null or empty means the tile is
        /// recorded with no background fill.
        /// </summary>
        public static BrushProvider Pattern(string patternKey, string fillKey = null)
        {
            return Pattern(cAreaPattern, patternKey, fillKey);
        }

        /// <summary>
        /// Builds or reuses a tiling paint for one pattern set, pattern key and background.
        /// Failures inside CreatePatternBrush come back as a red fallback paint rather than an
        /// exception, and that paint is cached like any other.
        /// </summary>
        private static BrushProvider Pattern(string patternSet, string patternKey, string fillKey)
        {
            // The three parts are joined with '=', e.g. pattern=DIAMOND1=CHGRD. A null fillKey
            // concatenates as an empty string, giving pattern=DIAMOND1=, the same key an empty
            // fillKey produces.
            var cacheKey = patternSet + "=" + patternKey + "=" + fillKey;

            ThemedBrush themedBrush;
            if (!patternCache.TryGetValue(cacheKey, out themedBrush))
            {
                // CreatePatternBrush catches its own failures and returns a red paint, so a broken
                // pattern is still cached and shown in red instead of throwing here.
                SKPaint patternBrush = CreatePatternBrush(patternSet, patternKey, fillKey);
                // Forces fill style for area use, since the paint may have been built from a
                // stroking pen or be the stroke-style fallback.
                patternBrush.IsStroke = false;
                if (patternBrush == null)
                {
                    return NullBrush;
                }

                // Cached until the next theme switch; RethemePatterns clears patternCache, so the
                // next request rebuilds the tile with the new theme's pens and brushes.
                themedBrush = new ThemedBrush(patternBrush);
                patternCache[cacheKey] = themedBrush;
            }

            // Like Brush, the provider is bound to this ThemedBrush instance.
            return themedBrush.GetBrush;
        }

        /// <summary>
        /// Builds a tiling paint. The tile picture is recorded from the pattern's paths in pixels,
        /// drawn with the pen or fill named in patternPenMap over an optional background, and
        /// wrapped in a repeating shader. Any exception, including a key missing from
        /// patternPenMap, is caught and replaced by a 5-pixel red stroke paint, so a bad key shows
        /// up visibly instead of stopping drawing.
        /// </summary>
        private static SKPaint CreatePatternBrush(string patternSet, string patternKey, string fillKey)
        {
            try
            {
                // Resource keys read ENC.pattern.<key> for area fills or ENC.penpattern.<key> for
                // pen patterns, resolved through the active theme's merged dictionaries.
                string resourceKey = "ENC." + patternSet + "." + patternKey;
                // A missing resource gives null here rather than an exception; the paint is then
                // returned with no tile, further down.
                DrawingBrushInfo brushInfo = ResourceOrAlias<DrawingBrushInfo>(themes[currentTheme], resourceKey);
                // Dictionary indexer: a key absent from patternPenMap throws KeyNotFoundException,
                // which the catch turns into the red fallback.
                ENCResourcePatternRef patternRef = patternPenMap[patternKey];
                // Resolves the pattern's own pen through the unscaled pen cache. An empty pen name
                // returns NullPen, so patternPen is null and the fill brush is used instead.
                SKPaint patternPen = ResourcePen(patternRef.pen, patternRef.stroke)();

                SkiaComplexPatternPaintS57 patternPaint;
                if (patternPen != null)
                {
                    // The cached pen is cloned, so giving the pattern paint a picture and shader
                    // does not alter the pen that other callers share.
                    patternPaint = new SkiaComplexPatternPaintS57(patternPen.Clone(), patternSet, patternKey, fillKey);
                }
                else
                {
                    // With no pen, the paint is seeded from the entry's fill brush at full
                    // opacity. Entries such as DRGARE01, PLNRTE03 and PLNRTE04, whose pen name is
                    // empty, take this path.
                    patternPaint = new SkiaComplexPatternPaintS57(Brush(patternRef.fill, 0)(), patternSet, patternKey, fillKey);
                }

                // Without tile geometry the paint is returned as built, a plain pen- or fill-based
                // paint with no shader.
                if (brushInfo != null)
                {
                    using (SKPictureRecorder pictureRecorder = new SKPictureRecorder())
                    {
                        // Both rectangles and every path come from the resource in millimetres and
                        // are mapped with the same matrix, so tile and geometry stay aligned in
                        // pixels.
                        SKMatrix transform = TransformMMToPixel;
                        SKRect sourceRect = transform.MapRect(brushInfo.SourceRect);
                        SKRect destinationRect = transform.MapRect(brushInfo.DestinationRect);
                        // Pivot anchors the tile at the destination rectangle's top-left corner in
                        // pixels, while the recording below uses the source rectangle as its cull
                        // area.
                        patternPaint.Pivot = SKMatrix.CreateTranslation(destinationRect.Left, destinationRect.Top);

                        // Everything drawn after this lands in the tile and is clipped to its
                        // source rectangle.
                        pictureRecorder.BeginRecording(sourceRect);

                        // A background key floods the whole recording area first, so the pattern
                        // paths are drawn on top of it.
                        if (!string.IsNullOrEmpty(fillKey))
                        {
                            SKPaint background = Brush(fillKey, 0)();
                            pictureRecorder.RecordingCanvas.DrawPaint(background);
                        }

                        // Each path is copied before Transform, so the shared resource geometry in
                        // the theme stays in millimetres.
                        for (int index = 0; index < brushInfo.Drawing.Count; ++index)
                        {
                            using (SKPath path = new SKPath(brushInfo.Drawing[index]))
                            {
                                path.Transform(transform);
                                // The paths are drawn with patternPaint itself before its shader
                                // is assigned, so the tile shows the pen or fill colour rather
                                // than referring back to its own shader.
                                pictureRecorder.RecordingCanvas.DrawPath(path, patternPaint);
                            }
                        }

                        // The picture is kept on the paint for its lifetime.
                        patternPaint.Picture = pictureRecorder.EndRecording();
                        // Repeat in both directions tiles the picture across any area the paint
                        // fills.
                        patternPaint.Shader = patternPaint.Picture.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);
                    }
                }

                return patternPaint;
            }
            catch
            {
                // Fallback for any failure: red, 5 pixels wide, stroke style. Pattern then
                // switches it to fill, while CreatePen sets the stroke flag again.
                return new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Red, StrokeWidth = 5f };
            }
        }

        /// <summary>
        /// Brush table for the active theme, keyed name-level, e.g. CHGRD-0 or CHGRD-25. Opaque
        /// entries come from RethemeBrushes and derived levels from Brush.
        /// </summary>
        private static Dictionary<string, ThemedBrush> encBrushes = new Dictionary<string, ThemedBrush>();

        /// <summary>
        /// Pattern paints keyed set=pattern=fill. The cache is cleared on every theme switch and
        /// replaced by InitialiseThemes.
        /// </summary>
        private static Dictionary<string, ThemedBrush> patternCache = new Dictionary<string, ThemedBrush>();

        /// <summary>
        /// The four shared resource sets, loaded once by LoadResources from the Symbols, Pens,
        /// Patterns-ENC and Patterns-AIO sources and appended to every theme. They are null until
        /// the static constructor runs LoadResources.
        /// </summary>
        private static ResourceDictionary symbolResources = null;
        private static ResourceDictionary penResources = null;
        private static ResourceDictionary encPatternResources = null;
        private static ResourceDictionary aioPatternResources = null;
        /// <summary>
        /// Drawing parameters per pattern key, read by CreatePatternBrush through its pen, stroke
        /// and fill fields. Every key requested through Pattern, and every pen pattern reached from
        /// CreatePen, must be listed here, otherwise the red fallback paint is produced. Entries
        /// with an empty pen name, such as DRGARE01, are painted from their fill brush.
        /// </summary>
        private static Dictionary<string, ENCResourcePatternRef> patternPenMap = new Dictionary<string, ENCResourcePatternRef>
        {
            { "ACHARE51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "ACHRES51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "ADMARE01", new ENCResourcePatternRef("SOLD-3", "CHGRD") },
            { "AIRARE02", new ENCResourcePatternRef("SOLD-1", "LANDF") },
            { "ARCSLN01", new ENCResourcePatternRef("SOLD-1", "CHMGF", "CHMGF") },
            { "CBLARE51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "CBLSUB06", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "CHCRDEL1", new ENCResourcePatternRef("SOLD-1", "CHCOR") },
            { "CHCRID01", new ENCResourcePatternRef("SOLD-1", "CHCOR") },
            { "CHRVDEL2", new ENCResourcePatternRef("SOLD-2", "CHCOR") },
            { "CHRVID02", new ENCResourcePatternRef("SOLD-2", "CHCOR") },
            { "CTNARE51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "CTYARE51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "DIAMOND1", new ENCResourcePatternRef("SOLD-1", "DEPCN") },
            { "DQUALA11", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "DQUALA21", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "DQUALB01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "DQUALC01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "DQUALD01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "DQUALU01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "DRGARE01", new ENCResourcePatternRef("", "", "CHGRD") },
            { "DWLDEF01", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "DWRTCL05", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "DWRTCL06", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "DWRTCL07", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "DWRTCL08", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "DWRUTE51", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "ENTRES51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "ESSARE01", new ENCResourcePatternRef("SOLD-1", "CHMGF") },
            { "FERYRT01", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "FERYRT02", new ENCResourcePatternRef("SOLD-1", "CHBLK") },
            { "FOULAR01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "FSHFAC02", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "FSHFAC03", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "FSHFAC04", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "FSHHAV02", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "FSHRES51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "ICEARE04", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "LOWACC01", new ENCResourcePatternRef("SOLD-1", "DEPSC") },
            { "LOWACC11", new ENCResourcePatternRef("SOLD-1", "DEPCN") },
            { "LOWACC21", new ENCResourcePatternRef("SOLD-1", "CSTLN") },
            { "LOWACC31", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "LOWACC41", new ENCResourcePatternRef("SOLD-1", "CHBLK") },
            { "MARCUL02", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "MARSHES1", new ENCResourcePatternRef("SOLD-2", "CHBRN") },
            { "MARSYS51", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "NAVARE51", new ENCResourcePatternRef("SOLD-1", "CHGRD") },   // WHITE background it's complex!
            { "NEWOBJ01", new ENCResourcePatternRef("SOLD-1", "CHMGD", "CHMGD") },
            { "NODATA03", new ENCResourcePatternRef("SOLD-2", "CHGRD") },
            { "NONHODAT", new ENCResourcePatternRef("SOLD-1", "NINFO") },
            { "OVERSC01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "PIPARE51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "PIPARE61", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "PIPSOL05", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "PIPSOL06", new ENCResourcePatternRef("SOLD-2", "CHGRD") },
            { "PLNRTE03", new ENCResourcePatternRef("", "", "PLRTE") },
            { "PLNRTE04", new ENCResourcePatternRef("", "", "PLRTE") },
            { "PRCARE51", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "PRTSUR01", new ENCResourcePatternRef("SOLD-2", "CHGRD") },
            { "QUESMRK1", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
            { "RCKLDG01", new ENCResourcePatternRef("SOLD-1", "LANDF") },
            { "RCRDEF11", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "RCRTCL11", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "RCRTCL12", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "RCRTCL13", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "RCRTCL14", new ENCResourcePatternRef("SOLD-1", "TRFCD") },
            { "RECDEF02", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "RECTRC09", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "RECTRC10", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "RECTRC11", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "RECTRC12", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "RESARE51", new ENCResourcePatternRef("SOLD-3", "CHMGD") },
            { "SCLBDY51", new ENCResourcePatternRef("SOLD-1", "CHGRF") },
            { "SNDWAV01", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "TIDINF51", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "TSSJCT02", new ENCResourcePatternRef("SOLD-1", "TRFCF") },
            { "VEGATN03", new ENCResourcePatternRef("SOLD-1", "LANDF") },
            { "VEGATN04", new ENCResourcePatternRef("SOLD-1", "LANDF") },
            { "JJMSIARE", new ENCResourcePatternRef("SOLD-2", "NINFO") },
            { "A_NOINFO", new ENCResourcePatternRef("SOLD-1", "CHGRD") },
            { "A_TEMPORARY", new ENCResourcePatternRef("SOLD-1", "CHRED") },
            { "A_PRELIM", new ENCResourcePatternRef("SOLD-1", "CHGRN") },
            { "A_ENCPRELIM", new ENCResourcePatternRef("SOLD-1", "AIOBL") },
            { "A_UNKNOWN", new ENCResourcePatternRef("SOLD-1", "CHMGD") },
        };

        /// <summary>
        /// Default stroke brush for pens requested with a null stroke, as ComplexPen does. A listed
        /// pen ID becomes a plain coloured pen, e.g. DASH-3 coloured from CHBLK. An ID missing here
        /// is built as a pattern pen from ENC.penpattern.&lt;ID&gt;, which in turn needs a
        /// patternPenMap entry.
        /// </summary>
        private static Dictionary<string, string> penStrokeMap = new Dictionary<string, string>
        {
            { "DASH-1", "CHBLK" },
            { "DASH-2", "CHBLK" },
            { "DASH-3", "CHBLK" },
            { "DASH-4", "CHBLK" },
            { "DASH-5", "CHBLK" },
            { "DASH-6", "CHBLK" },
            { "DASH-7", "CHBLK" },
            { "DASH-8", "CHBLK" },
            { "DOTT-1", "CHBLK" },
            { "DOTT-2", "CHBLK" },
            { "DOTT-3", "CHBLK" },
            { "DOTT-4", "CHBLK" },
            { "DOTT-5", "CHBLK" },
            { "DOTT-6", "CHBLK" },
            { "DOTT-7", "CHBLK" },
            { "DOTT-8", "CHBLK" },
            { "ERBLNA01", "NINFO" },
            { "INDHLT02", "CHBLK" },
            { "PLNRTE03", "PLRTE" },
            { "PLNRTE04", "PLRTE" },
            { "SOLD-1", "CHBLK" },
            { "SOLD-2", "CHBLK" },
            { "SOLD-3", "CHBLK" },
            { "SOLD-4", "CHBLK" },
            { "SOLD-5", "CHBLK" },
            { "SOLD-6", "CHBLK" },
            { "SOLD-7", "CHBLK" },
            { "SOLD-8", "CHBLK" },
        };

        /// <summary>
        /// True only for line names that have a stamp list in stampSet: ACHARE51 is true, ADMARE01
        /// is false.
        /// </summary>
        public static bool IsStampedLineAvailable(string lineName)
        {
            return stampSet.ContainsKey(lineName);
        }

        /// <summary>
        /// One symbol placed repeatedly along a stamped line. Symbol is a key of pointSymbolMap.
        /// Offset and Repeat are not read in this class. Within each line of stampSet all stamps
        /// share one Repeat, and every Offset is smaller than that Repeat.
        /// </summary>
        public class Stamp
        {
            public string Symbol { get; set; }
            public double Offset { get; set; }
            public double Repeat { get; set; }
        }

        /// <summary>
        /// Optional callback returning the current view rotation. When it is set, both rotation
        /// helpers add its result in degrees, calling it once per helper call.
        /// </summary>
        public static Func<double> OnGetWorldRotation;

        /// <summary>
        /// Pens keyed id=t|f=stroke-or-SYM. RethemePens updates these entries in place, so
        /// PenProvider delegates handed out before a theme switch return the re-themed pen.
        /// </summary>
        private static Dictionary<string, ThemedPen> penCache = new Dictionary<string, ThemedPen>();

        /// <summary>
        /// Handed out for an empty or null pen ID, so callers invoking the provider get null and
        /// draw no outline; CreateSymbolDrawing checks for that null.
        /// </summary>
        public static SKPaint NullPen()
        {
            // "No pen" means to not draw an outline.
            return null;
        }

        /// <summary>
        /// Deferred accessor for a stroke paint, bound to a cached ThemedPen whose Pen may be
        /// replaced when the theme changes.
        /// </summary>
        public delegate SKPaint PenProvider();

        /// <summary>
        /// Pen with an explicit stroke brush key. An empty string gives a black pen. A key with no
        /// opaque brush leaves the resource pen's own colour.
        /// </summary>
        public static PenProvider ScaledPen(string penID, string stroke)
        {
            return GetPen(penID, true, stroke);
        }

        /// <summary>
        /// Enum overload; the member name becomes the stroke key, as in Brush.
        /// </summary>
        public static PenProvider ScaledPen(string penID, S52Brush brushID)
        {
            return GetPen(penID, true, brushID.ToString());
        }

        /// <summary>
        /// Passes a null stroke, so CreatePen takes the colour from penStrokeMap or, for an ID not
        /// listed there, builds a pattern pen.
        /// </summary>
        public static PenProvider ComplexPen(string penID)
        {
            // Complex pens do no use the stroke mechanism.
            return GetPen(penID, true, null);
        }

        /// <summary>
        /// Unscaled variant used by CreatePatternBrush for the pen that draws a pattern tile. It
        /// gets its own cache entries because the scaled flag is part of the key.
        /// </summary>
        internal static PenProvider ResourcePen(string penID, string stroke)
        {
            return GetPen(penID, false, stroke);
        }

        /// <summary>
        /// Returns a cached pen provider, building the pen on the first request. An empty or null
        /// ID short-circuits to NullPen and caches nothing.
        /// </summary>
        private static PenProvider GetPen(string penID, bool scaled, string stroke)
        {
            // Symbol definitions and patternPenMap use an empty pen name to mean no outline, which
            // ends here.
            if (string.IsNullOrEmpty(penID))
            {
                return NullPen;
            }

            // Key examples: ScaledPen("SOLD-2", "CHBLK") gives SOLD-2=t=CHBLK;
            // ComplexPen("DASH-1") gives DASH-1=t=SYM. RethemePens splits this key on '=' to
            // rebuild the pen, so IDs and stroke keys must not contain '=', and a stroke key
            // literally named SYM is read back as null.
            var penKey = penID + "=" + (scaled ? 't' : 'f').ToString() + "=" + (stroke != null ? stroke : "SYM");

            ThemedPen themedPen;
            if (!penCache.TryGetValue(penKey, out themedPen))
            {
                // CreatePen can itself call GetPen for a pattern pen's tile pen, so other entries
                // may be added to penCache during this call.
                SKPaint pen = CreatePen(penID, scaled, stroke);
                penCache[penKey] = new ThemedPen(pen);
                themedPen = penCache[penKey];
            }

            // The delegate is bound to the cached ThemedPen, whose Pen RethemePens replaces on a
            // theme switch.
            return themedPen.GetPen;
        }

        /// <summary>
        /// Builds a pen from the theme's ENC.pen.&lt;id&gt; resource, cloned so the theme's paint
        /// is never modified, then colours it. Stroke rules in order: null takes penStrokeMap's
        /// default; still null builds a pattern pen; empty or whitespace gives black; any other key
        /// copies that brush's opaque colour, or keeps the resource colour if the brush is missing.
        /// </summary>
        private static SKPaint CreatePen(string penID, bool scaled, string stroke)
        {
            // Resolved through the theme's merged dictionaries, which include the shared Pens set
            // appended by InitialiseThemes.
            SKPaint resourcePen = ResourceOrAlias<SKPaint>(themes[currentTheme], "ENC.pen." + penID);
            if (resourcePen == null)
            {
                // Unknown pen IDs fall back to the QUESMRK1 pen, read with the theme's plain
                // indexer rather than ResourceOrAlias.
                resourcePen = themes[currentTheme]["ENC.pen.QUESMRK1"] as SKPaint;
            }

            // Cloned so that the colour and flags set below stay on this pen and never reach the
            // theme resource.
            SKPaint pen = resourcePen.Clone();
            // Antialiasing and low filter quality are set on every pen built here, whatever the
            // resource specified.
            pen.IsAntialias = true;
            pen.FilterQuality = SKFilterQuality.Low;

            // ComplexPen passes null, so a listed ID such as SOLD-3 becomes a pen coloured from
            // CHBLK rather than a pattern pen.
            if (stroke == null && penStrokeMap.ContainsKey(penID))
            {
                stroke = penStrokeMap[penID];
            }

            // Reached only for IDs missing from penStrokeMap, e.g. ComplexPen("ACHARE51"), which
            // gets a tile from ENC.penpattern.ACHARE51 drawn with the pen and stroke listed for
            // ACHARE51 in patternPenMap.
            if (stroke == null)
            {
                pen = CreatePatternBrush(cPenPattern, penID, null);
                // The pattern paint takes the resource pen's width and is set to stroke, so it
                // outlines paths with the tile instead of filling them.
                pen.StrokeWidth = resourcePen.StrokeWidth;
                pen.IsStroke = true;
            }
            else if (string.IsNullOrWhiteSpace(stroke))
            {
                // An empty or whitespace stroke key means black, with no brush lookup.
                pen.Color = SKColors.Black;
            }
            else
            {
                // Only the colour is taken from the brush; width, dash effect and other settings
                // stay as the resource pen defines them.
                SKPaint strokeBrush = Brush(stroke, 0)();
                // A missing brush leaves the resource colour, because Brush then returns NullBrush
                // and the provider yields null.
                if (strokeBrush != null)
                {
                    pen.Color = strokeBrush.Color;
                }
            }

            // On the pattern branch this is the paint returned by CreatePatternBrush, not the
            // clone made above.
            return pen;
        }

        /// <summary>
        /// Stamp layouts for the lines that IsStampedLineAvailable reports. Every Symbol named here
        /// is also defined in pointSymbolMap, in the box-symbol region or, for ACHARE02, among the
        /// ordinary symbols.
        /// </summary>
        private static Dictionary<string, List<Stamp>> stampSet = new Dictionary<string, List<Stamp>>
        {
            { "ACHARE51", new List<Stamp>
                {
                    new Stamp { Symbol = "ACHARE02", Offset = 13.21, Repeat = 32.28 },
                    new Stamp { Symbol = "ACHARE51-TRI", Offset = 4.98, Repeat = 32.28 },
                    new Stamp { Symbol = "ACHARE51-TRI", Offset = 21.30, Repeat = 32.28 },
                    new Stamp { Symbol = "ACHARE51-TRI", Offset = 29.28, Repeat = 32.28 },
                } },
            { "ACHRES51", new List<Stamp>
                {
                    new Stamp { Symbol = "ACHARE02", Offset = 10.81, Repeat = 30.67 },
                    new Stamp { Symbol = "ACHRES51-SLASH", Offset = 10.81, Repeat = 30.67 },
                    new Stamp { Symbol = "ACHRES51-TEE", Offset = 4.88, Repeat = 30.67 },
                    new Stamp { Symbol = "ACHRES51-TEE", Offset = 16.41, Repeat = 30.67 },
                    new Stamp { Symbol = "ACHRES51-TEE", Offset = 22.79, Repeat = 30.67 },
                    new Stamp { Symbol = "ACHRES51-TEE", Offset = 29.17, Repeat = 30.67 },
                } },
            { "CTNARE51", new List<Stamp>
                {
                    new Stamp { Symbol = "CTNARE51-SYM", Offset = 13.18, Repeat = 32.28 },
                    new Stamp { Symbol = "CTNARE51-TRI", Offset = 4.98, Repeat = 32.28 },
                    new Stamp { Symbol = "CTNARE51-TRI", Offset = 21.30, Repeat = 32.28 },
                    new Stamp { Symbol = "CTNARE51-TRI", Offset = 29.28, Repeat = 32.28 },
                } },
            { "CTYARE51", new List<Stamp>
                {
                    new Stamp { Symbol = "CTYARE51-TRI", Offset = 5.0, Repeat = 8.0 },
                } },
            { "ENTRES51", new List<Stamp>
                {
                    new Stamp { Symbol = "ENTRES51-SYM", Offset = 11, Repeat = 30.67 },
                    new Stamp { Symbol = "ENTRES51-TEE", Offset = 4.88, Repeat = 30.67 },
                    new Stamp { Symbol = "ENTRES51-TEE", Offset = 19.41, Repeat = 30.67 },
                    new Stamp { Symbol = "ENTRES51-TEE", Offset = 24.29, Repeat = 30.67 },
                    new Stamp { Symbol = "ENTRES51-TEE", Offset = 29.17, Repeat = 30.67 },
                } },
            { "FSHFAC02", new List<Stamp>
                {
                    new Stamp { Symbol = "FSHFAC02-STAMP", Offset = 0.35, Repeat = 2.55 },
                } }
        };

        /// <summary>
        /// Returns the shared list for a stamped line, or null for any other name. The same list
        /// object is returned each time, so callers must not modify it.
        /// </summary>
        public static List<Stamp> GetStamps(string lineName)
        {
            List<Stamp> stamps;
            // The return value of TryGetValue is ignored; on a miss the out variable is null, and
            // that null is what callers receive.
            stampSet.TryGetValue(lineName, out stamps);
            return stamps;
        }

        /// <summary>
        /// Angle in degrees of the segment from start to end, counter-clockwise positive on a
        /// y-down screen, plus the world rotation if a callback is set. Start (0,0) to end (0,-10),
        /// a segment going up the screen, gives atan2(10, 0) = 90 degrees.
        /// </summary>
        public static double RotationForPen(SKPoint start, SKPoint end)
        {
            // The y difference is start minus end because screen y grows downward; flipping it
            // makes upward segments positive.
            var arctan = Math.Atan2(start.Y - end.Y, end.X - start.X);
            var angle = 180 * arctan / Math.PI;
            // The world rotation is read on each call, so a changed view rotation takes effect at
            // once.
            if (OnGetWorldRotation != null)
            {
                angle += OnGetWorldRotation();
            }
            return angle;
        }

        /// <summary>
        /// Same angle computed as the negated atan2 of the unflipped y difference. It matches
        /// RotationForPen except for an exactly leftward segment: (0,0) to (-10,0) gives atan2(+0,
        /// -10) = pi in both, which becomes 180 there and -180 here.
        /// </summary>
        public static double RotationForStamp(SKPoint start, SKPoint end)
        {
            // Unlike RotationForPen, the y difference here is end minus start and the sign is
            // applied afterwards.
            var arctan = Math.Atan2(end.Y - start.Y, end.X - start.X);
            var angle = -180 * arctan / Math.PI;
            if (OnGetWorldRotation != null)
            {
                angle += OnGetWorldRotation();
            }
            return angle;
        }

        /// <summary>
        /// Returns a cached picture of a point symbol. The picture stays owned by the cache, and
        /// RethemeDrawings disposes it on a theme switch, so callers should neither dispose it nor
        /// keep it across a switch.
        /// </summary>
        public static SKPicture SymbolAsDrawing(string symbolID, double rotation = 0.0)
        {
            // The cast truncates toward zero: 45.9 and 45.2 both become 45, and -0.5 becomes 0.
            int rotate = (int)rotation;
            // The key is the symbol ID and whole-degree rotation joined by '=', e.g. BOYCAN01=45.
            // RethemeDrawings splits it on '=' to rebuild the picture.
            var key = symbolID + "=" + rotate.ToString();
            SKPicture picture;
            if (symbolDrawingCache.TryGetValue(key, out picture))
            {
                return picture;
            }
            // An unknown symbolID makes CreateSymbolDrawing throw from the pointSymbolMap indexer,
            // and nothing is cached.
            var symbol = CreateSymbolDrawing(symbolID, rotate);
            symbolDrawingCache[key] = symbol;
            return symbol;
        }

        /// <summary>
        /// Layer list for a symbol, or null if the name is not defined. The array is the one held
        /// in pointSymbolMap, not a copy.
        /// </summary>
        public static ENCResourceSymbolRef[] SymbolData(string symbolName)
        {
            ENCResourceSymbolRef[] symbol;
            if (!pointSymbolMap.TryGetValue(symbolName, out symbol))
            {
                symbol = null;
            }
            return symbol;
        }

        /// <summary>
        /// Records a symbol as one SKPicture by layering its references in order: each pass replays
        /// the previous picture and then draws that reference's paths on top, so later references
        /// cover earlier ones. Throws KeyNotFoundException for an undefined symbol and
        /// InvalidOperationException when a reference's path resource is missing. An empty
        /// reference array returns null.
        /// </summary>
        public static SKPicture CreateSymbolDrawing(string symbolID, int rotation)
        {
            SKPicture symbol = null;
            // Indexer lookup: the symbol must exist in pointSymbolMap.
            foreach (var symbolRef in pointSymbolMap[symbolID])
            {
                // Resolved through the theme's merged dictionaries; alias objects carrying a
                // ResourceKey are followed by ResourceOrAlias.
                List<SKPath> symbolResource = ENCTheme.ResourceOrAlias<List<SKPath>>(themes[currentTheme], "ENC.symbol." + symbolRef.symbol);
                if (symbolResource == null)
                {
                    throw new InvalidOperationException("Unable to retrieve resource object: " + symbolRef.symbol);
                }

                // Bounds start from the first path and grow with the rest; index 0 is unioned with
                // itself again, which changes nothing.
                SKRect bounds = symbolResource[0].Bounds;

                for (int index = 0; index < symbolResource.Count; ++index)
                {
                    bounds.Union(symbolResource[index].Bounds);
                }

                SKMatrix transform = TransformMMToPixel;
                // Mapped into pixels, the space in which the paths are drawn below.
                bounds = transform.MapRect(bounds);
                if (symbol != null)
                {
                    // Needed because the earlier layers are replayed into this recording, and
                    // their picture has its own cull rectangle.
                    bounds.Union(symbol.CullRect);
                }

                // Each reference opens a fresh recorder. The recorder is disposed when the block
                // ends; the picture it produced is kept.
                using (SKPictureRecorder pictureRecorder = new SKPictureRecorder())
                {
                    // The recording area is the union of all path bounds in pixels, including the
                    // references recorded so far.
                    pictureRecorder.BeginRecording(bounds);
                    if (symbol != null)
                    {
                        // The earlier layers are copied into the new recording and their picture
                        // is disposed at once, so only the last recording survives the loop.
                        pictureRecorder.RecordingCanvas.DrawPicture(symbol);
                        symbol.Dispose();
                    }

                    // i counts paths within the current reference only; the special cases below
                    // test this index.
                    int i = 0;
                    for (int index = 0; index < symbolResource.Count; ++index)
                    {
                        using (SKPath path = new SKPath(symbolResource[index]))
                        {
                            // Even-odd filling makes inner sub-paths cut holes in outer ones
                            // regardless of winding direction.
                            path.FillType = SKPathFillType.EvenOdd;

                            SKMatrix matrix = transform;
                            // PostConcat applies the reference's translation after the mm-to-pixel
                            // scale. This fits because TranslateBy already produced pixel offsets.
                            matrix = matrix.PostConcat(symbolRef.transform);
                            path.Transform(matrix);
                            // Providers come from the brush and pen caches, so references that
                            // share names share paints. An empty fill or pen name yields a null
                            // paint, and that part is skipped.
                            ENCTheme.BrushProvider fillBrush = Brush(symbolRef.fill, symbolRef.transparency);
                            ENCTheme.PenProvider strokePen = ScaledPen(symbolRef.pen, symbolRef.stroke);

                            var paint = fillBrush();
                            // These overrides run only when the reference already has a fill
                            // paint; an unfilled path is never given one.
                            if (paint != null)
                            {
                                // Matched by substring, so any resource whose name contains
                                // ISODGR01 has its second path filled with NODTA.
                                if (symbolRef.symbol.Contains("ISODGR01") && i == 1)
                                {
                                    // Special case: don't like the brush, it's incorrect.
                                    paint = ENCTheme.Brush(S52Brush.NODTA, 0)();
                                }
                                // Any resource whose name contains NEWOBJ01 has its second and
                                // third paths filled with NODTA.
                                if (symbolRef.symbol.Contains("NEWOBJ01"))
                                {
                                    // Special case: don't like the brush, it's incorrect.
                                    if (i == 1 || i == 2)
                                    {
                                        paint = ENCTheme.Brush(S52Brush.NODTA, 0)();
                                    }
                                }
                                // Any resource name containing PILB, such as PILBOP02, is left
                                // unfilled except for its third path, which keeps the reference's
                                // own fill.
                                if (symbolRef.symbol.Contains("PILB"))
                                {
                                    // Special case(s): don't like the brush, it's incorrect.
                                    paint = null;
                                    // fillBrush is invoked again here, returning the reference's
                                    // original paint for this one path.
                                    if (i == 2)
                                            paint = fillBrush();
                                }
                                pictureRecorder.RecordingCanvas.DrawPath(path, paint);
                            }

                            // The outline is drawn after the fill so it stays visible on top.
                            var line = strokePen();
                            if (line != null)
                            {
                                pictureRecorder.RecordingCanvas.DrawPath(path, line); 
                            }

                            i++;
                        }
                    }

                    // The finished recording becomes the base for the next reference, or the
                    // result after the last one.
                    symbol = pictureRecorder.EndRecording();
                }
            }

            // Null only when the symbol's reference array is empty.
            return symbol;
        }

        /// <summary>
        /// Pixel bounds of a symbol, computed from the same path resources CreateSymbolDrawing uses
        /// but without recording anything. The result is the union, over all references, of each
        /// resource's path bounds mapped to pixels.
        /// </summary>
        public static SKRect CalculateBounds(string symbolID)
        {
            SKRect bounds = new SKRect();
            // Like CreateSymbolDrawing, this throws KeyNotFoundException for a symbol missing from
            // pointSymbolMap.
            foreach (var symbolRef in pointSymbolMap[symbolID])
            {
                List<SKPath> symbolResource = ENCTheme.ResourceOrAlias<List<SKPath>>(themes[currentTheme], "ENC.symbol." + symbolRef.symbol);
                // The first path seeds the bounds, as in CreateSymbolDrawing.
                SKRect refBounds = symbolResource[0].Bounds;

                for (int index = 0; index < symbolResource.Count; ++index)
                {
                    refBounds.Union(symbolResource[index].Bounds);
                }

                SKMatrix transform = TransformMMToPixel;
                refBounds = transform.MapRect(refBounds);
                // The IsEmpty test lets the first reference's bounds replace the zero-sized start
                // rectangle rather than being unioned with it.
                bounds = bounds.IsEmpty ? refBounds : SKRect.Union(bounds, refBounds);
            }
            return bounds;
        }

        /// <summary>
        /// Returns pixel-space copies of one resource's paths, cached by resource name. Callers
        /// receive the cached list itself, so changing its paths changes what later callers get.
        /// </summary>
        internal static List<SKPath> SymbolResource(string resourceKey)
        {
            // Null or empty names return null without touching the cache.
            if (string.IsNullOrEmpty(resourceKey))
            {
                return null;
            }

            List<SKPath> cacheResource;
            // A hit skips both the theme lookup and the conversion.
            if (symbolPathCache.TryGetValue(resourceKey, out cacheResource))
            {
                return cacheResource;
            }

            // Looked up in the active theme; the cached result is kept until InitialiseThemes
            // empties symbolPathCache.
            var symbolResource = ENCTheme.ResourceOrAlias<List<SKPath>>(themes[currentTheme], "ENC.symbol." + resourceKey);
            List<SKPath> outputSymbol = new List<SKPath>();
            // A missing resource gives an empty list that is not cached, so the lookup is retried
            // on the next call.
            if (symbolResource != null)
            {
                for (int index = 0; index < symbolResource.Count; ++index)
                {
                    // Copied before transforming, so the theme's millimetre geometry is left
                    // unchanged.
                    var pathOut = new SKPath(symbolResource[index]);
                    pathOut.Transform(ENCTheme.TransformMMToPixel);
                    outputSymbol.Add(pathOut);
                }
                // Only resolved resources are cached.
                symbolPathCache[resourceKey] = outputSymbol;
            }
            return outputSymbol;
        }

        /// <summary>
        /// Turns a millimetre offset into a pixel translation, using the scale in force when
        /// CreateSymbolDefinitions runs. The result is stored in pointSymbolMap and recomputed only
        /// when InitialiseThemes runs again.
        /// </summary>
        private static SKMatrix TranslateBy(double x, double y)
        {
            return SKMatrix.CreateTranslation(
                (float)ScaleMMToPixel(x),
                (float)ScaleMMToPixel(y));
        }

        /// <summary>
        /// Pixel paths by resource name, filled by SymbolResource; emptied by InitialiseThemes and
        /// not touched by a theme switch.
        /// </summary>
        private static Dictionary<string, List<SKPath>> symbolPathCache = new Dictionary<string, List<SKPath>>();
        /// <summary>
        /// Recorded pictures keyed symbol=rotation; emptied by InitialiseThemes, and each entry is
        /// re-recorded by RethemeDrawings on a theme switch.
        /// </summary>
        private static Dictionary<string, SKPicture> symbolDrawingCache = new Dictionary<string, SKPicture>();
        /// <summary>
        /// Symbol ID to its ordered layers. It is null until CreateSymbolDefinitions runs from
        /// InitialiseThemes, so every symbol lookup depends on the static constructor having
        /// finished.
        /// </summary>
        private static Dictionary<string, ENCResourceSymbolRef[]> pointSymbolMap = null;

        /// <summary>
        /// Builds the whole table into a local and publishes it with one assignment at the end, so
        /// pointSymbolMap is never seen half built. Dictionary.Add throws on a repeated ID, so each
        /// symbol ID may be added only once. Several IDs reuse another's path resource with
        /// different pens or colours, e.g. AISTRN05 draws AISTRN01.
        /// </summary>
        private static void CreateSymbolDefinitions()
        {
            // Single-layer entries resolve to one picture pass; multi-layer entries stack their
            // layers in the order listed.
            Dictionary<string, ENCResourceSymbolRef[]> newMap = new Dictionary<string, ENCResourceSymbolRef[]>();
            // Also placed along ACHARE51 and ACHRES51 lines, since stampSet names ACHARE02 as a
            // stamp symbol.
            newMap.Add("ACHARE02",
                new[]
                {
                    new ENCResourceSymbolRef("ACHARE02", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ACHARE51",
                new[]
                {
                    new ENCResourceSymbolRef("ACHARE51", "SOLD-1", "", "CHMGF")
                });

            // Two layers: the A part with pen SOLD-1, then the B part with SOLD-3 drawn over it,
            // both coloured from CHMGF.
            newMap.Add("ACHRES51",
                new[]
                {
                    new ENCResourceSymbolRef("ACHRES51-A", "SOLD-1", "", "CHMGF"),
                    new ENCResourceSymbolRef("ACHRES51-B", "SOLD-3", "", "CHMGF")
                });

            // Four separate resources; the C and D layers switch from CHMGF to CHMGD while keeping
            // the SOLD-3, SOLD-1 pen order.
            newMap.Add("ACHRES61",
                new[]
                {
                    new ENCResourceSymbolRef("ACHRES61-A", "SOLD-1", "", "CHMGF"),
                    new ENCResourceSymbolRef("ACHRES61-B", "SOLD-3", "", "CHMGF"),
                    new ENCResourceSymbolRef("ACHRES61-C", "SOLD-3", "", "CHMGD"),
                    new ENCResourceSymbolRef("ACHRES61-D", "SOLD-1", "", "CHMGD")
                });

            // Three-layer counterpart of ACHRES61 without its D part.
            newMap.Add("ACHRES71",
                new[]
                {
                    new ENCResourceSymbolRef("ACHRES71-A", "SOLD-1", "", "CHMGF"),
                    new ENCResourceSymbolRef("ACHRES71-B", "SOLD-3", "", "CHMGF"),
                    new ENCResourceSymbolRef("ACHRES71-C", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ACHBRT07",
                new[]
                {
                    new ENCResourceSymbolRef("ACHBRT07", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("AIRARE02",
                new[]
                {
                    new ENCResourceSymbolRef("AIRARE02", "SOLD-1", "", "LANDF")
                });

            // Two layers in ARPAT: the A part with SOLD-3, then the B part with SOLD-1.
            newMap.Add("AISATN01",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN01-A", "SOLD-3", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN01-B", "SOLD-1", "", "ARPAT")
                });

            // Three resources layered in order. The VIR, NOHEAD and NOHEADVIR variants below reuse
            // these same resources with a different pen or an added fourth layer.
            newMap.Add("AISATNMOB",
                new[]
                {
                    new ENCResourceSymbolRef("AISATNMOB01", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATNMOB02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATNMOB03", "SOLD-1", "", "ARPAT")
                });

            // Same three resources as AISATNMOB, but the first is drawn with pen DASH-1 instead of
            // SOLD-1.
            newMap.Add("AISATNMOBVIR",
                new[]
                {
                    new ENCResourceSymbolRef("AISATNMOB01", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATNMOB02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATNMOB03", "SOLD-1", "", "ARPAT")
                });

            // Adds AISATNMOB04 as a fourth layer, which names ARPAT in both brush positions, and
            // passes 25 as a fifth argument on the first three layers.
            newMap.Add("AISATNMOBNOHEAD",
                new[]
                {
                    new ENCResourceSymbolRef("AISATNMOB01", "SOLD-1", "", "ARPAT", 25),
                    new ENCResourceSymbolRef("AISATNMOB02", "SOLD-1", "", "ARPAT", 25),
                    new ENCResourceSymbolRef("AISATNMOB03", "SOLD-1", "", "ARPAT", 25),
                    new ENCResourceSymbolRef("AISATNMOB04", "SOLD-1", "ARPAT", "ARPAT")
                });

            // Combines the two previous variants: DASH-1 on the first layer plus the fourth
            // AISATNMOB04 layer.
            newMap.Add("AISATNMOBNOHEADVIR",
                new[]
                {
                    new ENCResourceSymbolRef("AISATNMOB01", "DASH-1", "", "ARPAT", 25),
                    new ENCResourceSymbolRef("AISATNMOB02", "SOLD-1", "", "ARPAT", 25),
                    new ENCResourceSymbolRef("AISATNMOB03", "SOLD-1", "", "ARPAT", 25),
                    new ENCResourceSymbolRef("AISATNMOB04", "SOLD-1", "ARPAT", "ARPAT")
                });

            newMap.Add("AISATNMOBDIRARROW",
                new[]
                {
                    new ENCResourceSymbolRef("AISATNMOBDIRARROW", "SOLD-1", "ARPAT", "ARPAT")
                });

            newMap.Add("AISATN02",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT")
                });

            // Draws the same AISATN02 resource twice, first with SOLD-4 and CHBLK and then with
            // SOLD-1 and CHYLW over it. INDHLT01 and JJWRNHILIT use the same two-pass arrangement.
            newMap.Add("AISATN02-OFF",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-4", "", "CHBLK"),
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "CHYLW")
                });

            // Each topmark variant draws AISATN02 first and then its topmark resources on top. The
            // four CARDINAL entries below pair N1, N2, S1 and S2: north N1+N2, east N2+S1, south
            // S1+S2, west N1+S2.
            newMap.Add("AISATN02-RACON",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.RACON", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-CARDINAL-NORTH",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N1", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N2", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-CARDINAL-EAST",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N2", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S1", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-CARDINAL-SOUTH",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S1", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S2", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-CARDINAL-WEST",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N1", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S2", "SOLD-1", "", "ARPAT")
                });

            // Single-topmark variants (PORT, STBD, SAFE, SPECIAL, ISOLATED-DANGER) each add one
            // AISATN.TOPMARK resource over the base; STBD reuses N1.
            newMap.Add("AISATN02-PORT",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.CAN", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-STBD",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N1", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-SAFE",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.SAFE", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-SPECIAL",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.SPECIAL", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02-ISOLATED-DANGER",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.ISOLATED.DANGER", "SOLD-1", "", "ARPAT")
                });

            //
            // Invalid position
            //
            newMap.Add("AISATN02V",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT")
                });

            // Same two passes as AISATN02-OFF, with DASH-4 and DASH-1 in place of SOLD-4 and
            // SOLD-1.
            newMap.Add("AISATN02V-OFF",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-4", "", "CHBLK"),
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "CHYLW")
                });

            // Each V variant draws AISATN02 with DASH-1, then AISATN.CROSS with SOLD-1, then the
            // same topmarks as its counterpart without the V.
            newMap.Add("AISATN02V-RACON",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.RACON", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-CARDINAL-NORTH",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N1", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N2", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-CARDINAL-EAST",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N2", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S1", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-CARDINAL-SOUTH",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S1", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S2", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-CARDINAL-WEST",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N1", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.S2", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-PORT",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.CAN", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-STBD",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.N1", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-SAFE",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.SAFE", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-SPECIAL",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.SPECIAL", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN02V-ISOLATED-DANGER",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN02", "DASH-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.CROSS", "SOLD-1", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISATN.TOPMARK.ISOLATED.DANGER", "SOLD-1", "", "ARPAT")
                });

            //
            // AIS SART
            //
            newMap.Add("AISATN.SART",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN.SART", "SOLD-1", "", "ARPAT")
                });

            // Each AIS SART-style symbol is one ARPAT layer of its own resource;
            // AISATN.BASESTATION uses pen SOLD-2.
            newMap.Add("AISATN.SAR",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN.SAR", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN.SART.AIRCRAFT",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN.SART.AIRCRAFT", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN.SART.HELICOPTER",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN.SART.HELICOPTER", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISATN.BASESTATION",
                new[]
                {
                    new ENCResourceSymbolRef("AISATN.BASESTATION", "SOLD-2", "", "ARPAT")
                });

            // Two DNGHL layers; the B layer names DNGHL in both brush positions.
            newMap.Add("AISDGR01",
                new[]
                {
                    new ENCResourceSymbolRef("AISDGR01-A", "SOLD-3", "", "DNGHL"),
                    new ENCResourceSymbolRef("AISDGR01-B", "SOLD-1", "DNGHL", "DNGHL")
                });

            // The B layer leaves its pen and last brush empty; an empty pen or brush name yields
            // NullPen or NullBrush, so that part of the layer is skipped.
            newMap.Add("AISDGR02",
                new[]
                {
                    new ENCResourceSymbolRef("AISDGR02-A", "SOLD-3", "", "DNGHL"),
                    new ENCResourceSymbolRef("AISDGR02-B", "", "DNGHL", "")
                });

            newMap.Add("AISLST01",
                new[]
                {
                    new ENCResourceSymbolRef("AISLST01", "SOLD-3", "", "DNGHL")
                });

            newMap.Add("AISLST02",
                new[]
                {
                    new ENCResourceSymbolRef("AISLST02", "SOLD-2", "", "DNGHL")
                });

            newMap.Add("AISSEL01",
                new[]
                {
                    new ENCResourceSymbolRef("AISSEL01", "SOLD-2", "", "CURSR")
                });

            // AISSLP01 and AISSLP02, like AISVES01 and AISVES02, pair an A outline layer with a B
            // layer that carries ARPAT in another position.
            newMap.Add("AISSLP01",
                new[]
                {
                    new ENCResourceSymbolRef("AISSLP01-A", "SOLD-2", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISSLP01-B", "SOLD-1", "ARPAT", "ARPAT")
                });

            newMap.Add("AISSLP02",
                new[]
                {
                    new ENCResourceSymbolRef("AISSLP02-A", "SOLD-2", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISSLP02-B", "", "ARPAT", "")
                });

            newMap.Add("AISTRN01",
                new[]
                {
                    new ENCResourceSymbolRef("AISTRN01", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISTRN02",
                new[]
                {
                    new ENCResourceSymbolRef("AISTRN02", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISTRN03",
                new[]
                {
                    new ENCResourceSymbolRef("AISTRN03", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISTRN04",
                new[]
                {
                    new ENCResourceSymbolRef("AISTRN04", "SOLD-1", "", "ARPAT")
                });

            // Reuses the AISTRN01 resource in DNGHL instead of ARPAT; AISTRN06 does the same for
            // AISTRN02.
            newMap.Add("AISTRN05",
                new[]
                {
                    new ENCResourceSymbolRef("AISTRN01", "SOLD-1", "", "DNGHL")
                });

            newMap.Add("AISTRN06",
                new[]
                {
                    new ENCResourceSymbolRef("AISTRN02", "SOLD-1", "", "DNGHL")
                });

            newMap.Add("AISTSO01",
                new[]
                {
                    new ENCResourceSymbolRef("AISTSO01", "SOLD-1", "", "ARPAT")
                });

            newMap.Add("AISVES02_NODATA",
                new[]
                {
                    new ENCResourceSymbolRef("AISVES02_NODATA", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("AISSLP02_NODATA",
                new[]
                {
                    new ENCResourceSymbolRef("AISSLP02_NODATA", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("AISVES01",
                new[]
                {
                    new ENCResourceSymbolRef("AISVES01-A", "SOLD-2", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISVES01-B", "", "ARPAT", "")
                });

            newMap.Add("AISVES02",
                new[]
                {
                    new ENCResourceSymbolRef("AISVES02-A", "SOLD-2", "", "ARPAT"),
                    new ENCResourceSymbolRef("AISVES02-B", "", "ARPAT", "")
                });

            // ARPATG01 and ARPATG02 have an empty pen name, so CreateSymbolDrawing draws them
            // without an outline.
            newMap.Add("ARPATG01",
                new[]
                {
                    new ENCResourceSymbolRef("ARPATG01", "", "ARPAT", "")
                });

            newMap.Add("ARPATG02",
                new[]
                {
                    new ENCResourceSymbolRef("ARPATG02", "", "ARPAT", "")
                });

            newMap.Add("ARPAQS01",
                new[]
                {
                    new ENCResourceSymbolRef("ARPAQS01", "DASH-1", "", "ARPAT")
                });

            // Reuses the ARPAQS01 resource and differs only in pen, DASH-2 instead of DASH-1.
            newMap.Add("ARPAQS02",
                new[]
                {
                    new ENCResourceSymbolRef("ARPAQS01", "DASH-2", "", "ARPAT")
                });

            // Same resource, pen and colour as ARPONE01. AISSIX01 and AISSIX02 likewise duplicate
            // ARPSIX01 and ARPSIX02.
            newMap.Add("AISONE01",
                new[]
                {
                    new ENCResourceSymbolRef("ARPONE01", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("ARPONE01",
                new[]
                {
                    new ENCResourceSymbolRef("ARPONE01", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("ARPONE02",
                new[]
                {
                    new ENCResourceSymbolRef("ARPONE02", "SOLD-2", "", "ARPAT")
                });

            // ARPONE03 and ARPONE04 redraw ARPONE01 and ARPONE02 in DNGHL; ARPSIX03 and ARPSIX04
            // do the same for the SIX pair.
            newMap.Add("ARPONE03",
                new[]
                {
                    new ENCResourceSymbolRef("ARPONE01", "SOLD-2", "", "DNGHL")
                });

            newMap.Add("ARPONE04",
                new[]
                {
                    new ENCResourceSymbolRef("ARPONE02", "SOLD-2", "", "DNGHL")
                });

            newMap.Add("AISSIX01",
                new[]
                {
                    new ENCResourceSymbolRef("ARPSIX01", "SOLD-5", "", "ARPAT")
                });

            newMap.Add("AISSIX02",
                new[]
                {
                    new ENCResourceSymbolRef("ARPSIX02", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("ARPSIX01",
                new[]
                {
                    new ENCResourceSymbolRef("ARPSIX01", "SOLD-5", "", "ARPAT")
                });

            newMap.Add("ARPSIX02",
                new[]
                {
                    new ENCResourceSymbolRef("ARPSIX02", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("ARPSIX03",
                new[]
                {
                    new ENCResourceSymbolRef("ARPSIX01", "SOLD-5", "", "DNGHL")
                });

            newMap.Add("ARPSIX04",
                new[]
                {
                    new ENCResourceSymbolRef("ARPSIX02", "SOLD-2", "", "DNGHL")
                });

            // The four BCNCAR and four BOYCAR entries share one layout: pen SOLD-1 with CHYLW and
            // OUTLW.
            newMap.Add("BCNCAR01",
                new[]
                {
                    new ENCResourceSymbolRef("BCNCAR01", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BCNCAR02",
                new[]
                {
                    new ENCResourceSymbolRef("BCNCAR02", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BCNCAR03",
                new[]
                {
                    new ENCResourceSymbolRef("BCNCAR03", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BCNCAR04",
                new[]
                {
                    new ENCResourceSymbolRef("BCNCAR04", "SOLD-1", "CHYLW", "OUTLW")
                });

            // The third layer adds the QUESMRK1 resource shifted 3.14 mm right through
            // TranslateBy. BCNGEN03, BOYDEF03 and BOYGEN03 add it at their own offsets.
            newMap.Add("BCNDEF13",
                new[]
                {
                    new ENCResourceSymbolRef("BCNDEF13-A", "SOLD-1", "CHGRD", "OUTLW"),
                    new ENCResourceSymbolRef("BCNDEF13-B", "", "OUTLW", ""),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(3.14, 0))
                });

            newMap.Add("BCNGEN01",
                new[]
                {
                    new ENCResourceSymbolRef("BCNGEN01-A", "SOLD-1", "CHBLK", "CHBLK"),
                    new ENCResourceSymbolRef("BCNGEN01-B", "SOLD-2", "", "CHBLK")
                });

            // QUESMRK1 sits 3.3 mm right and 2.2 mm up, since negative y moves up on the y-down
            // canvas.
            newMap.Add("BCNGEN03",
                new[]
                {
                    new ENCResourceSymbolRef("BCNGEN03-A", "SOLD-1", "CHBLK", "CHBLK"),
                    new ENCResourceSymbolRef("BCNGEN03-B", "SOLD-1", "", "CHBLK"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(3.3, -2.2))
                });

            newMap.Add("BCNISD21",
                new[]
                {
                    new ENCResourceSymbolRef("BCNISD21", "SOLD-1", "CHRED", "OUTLW")
                });

            // Lateral beacon and buoy entries pair an A layer with a colour and OUTLW outline and
            // a B layer carrying OUTLW on its own.
            newMap.Add("BCNLAT15",
                new[]
                {
                    new ENCResourceSymbolRef("BCNLAT15-A", "SOLD-1", "CHRED", "OUTLW"),
                    new ENCResourceSymbolRef("BCNLAT15-B", "", "OUTLW", "")
                });

            newMap.Add("BCNLAT16",
                new[]
                {
                    new ENCResourceSymbolRef("BCNLAT16-A", "SOLD-1", "CHGRN", "OUTLW"),
                    new ENCResourceSymbolRef("BCNLAT16-B", "", "OUTLW", "")
                });

            newMap.Add("BCNLAT21",
                new[]
                {
                    new ENCResourceSymbolRef("BCNLAT21-A", "SOLD-1", "CHRED", "OUTLW"),
                    new ENCResourceSymbolRef("BCNLAT21-B", "", "OUTLW", "")
                });

            newMap.Add("BCNLAT22",
                new[]
                {
                    new ENCResourceSymbolRef("BCNLAT22-A", "SOLD-1", "CHGRN", "OUTLW"),
                    new ENCResourceSymbolRef("BCNLAT22-B", "", "OUTLW", "")
                });

            newMap.Add("BCNLTC01",
                new[]
                {
                    new ENCResourceSymbolRef("BCNLTC01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BCNSAW13",
                new[]
                {
                    new ENCResourceSymbolRef("BCNSAW13-A", "SOLD-1", "CHBLK", "OUTLW"),
                    new ENCResourceSymbolRef("BCNSAW13-B", "", "DEPVS", "")
                });

            newMap.Add("BCNSAW21",
                new[]
                {
                    new ENCResourceSymbolRef("BCNSAW21-A", "SOLD-1", "CHBLK", "OUTLW"),
                    new ENCResourceSymbolRef("BCNSAW21-B", "", "DEPVS", "")
                });

            newMap.Add("BCNSPP13",
                new[]
                {
                    new ENCResourceSymbolRef("BCNSPP13-A", "SOLD-1", "CHYLW", "OUTLW"),
                    new ENCResourceSymbolRef("BCNSPP13-B", "", "OUTLW", "")
                });

            newMap.Add("BCNSPP21",
                new[]
                {
                    new ENCResourceSymbolRef("BCNSPP21-A", "SOLD-1", "CHYLW", "OUTLW"),
                    new ENCResourceSymbolRef("BCNSPP21-B", "", "OUTLW", "")
                });

            newMap.Add("BCNSTK02",
                new[]
                {
                    new ENCResourceSymbolRef("BCNSTK02", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BCNTOW01",
                new[]
                {
                    new ENCResourceSymbolRef("BCNTOW01", "SOLD-2", "", "CHBLK")
                });

            // Two layers, each with its own brush and no pen name, so neither is outlined.
            newMap.Add("BLKADJ01",
                new[]
                {
                    new ENCResourceSymbolRef("BLKADJ01-A", "", "BKAJ1", ""),
                    new ENCResourceSymbolRef("BLKADJ01-B", "", "BKAJ2", "")
                });

            newMap.Add("BOYBAR01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYBAR01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYCAN01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYCAN01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYCAR01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYCAR01", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BOYCAR02",
                new[]
                {
                    new ENCResourceSymbolRef("BOYCAR02", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BOYCAR03",
                new[]
                {
                    new ENCResourceSymbolRef("BOYCAR03", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BOYCAR04",
                new[]
                {
                    new ENCResourceSymbolRef("BOYCAR04", "SOLD-1", "CHYLW", "OUTLW")
                });

            newMap.Add("BOYCON01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYCON01", "SOLD-2", "", "CHBLK")
                });

            // QUESMRK1 is placed 4.08 mm right of the BOYDEF03 resource.
            newMap.Add("BOYDEF03",
                new[]
                {
                    new ENCResourceSymbolRef("BOYDEF03-A", "SOLD-1", "CHGRD", "OUTLW"),
                    new ENCResourceSymbolRef("BOYDEF03-B", "", "OUTLW", ""),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(4.08, 0))
                });

            // QUESMRK1 is placed 3.9 mm right and 1.9 mm up.
            newMap.Add("BOYGEN03",
                new[]
                {
                    new ENCResourceSymbolRef("BOYGEN03", "SOLD-2", "", "CHBLK"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(3.9, -1.9))
                });

            newMap.Add("BOYINB01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYINB01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYISD12",
                new[]
                {
                    new ENCResourceSymbolRef("BOYISD12", "SOLD-1", "CHRED", "OUTLW")
                });

            newMap.Add("BOYLAT13",
                new[]
                {
                    new ENCResourceSymbolRef("BOYLAT13-A", "SOLD-1", "CHGRN", "OUTLW"),
                    new ENCResourceSymbolRef("BOYLAT13-B", "SOLD-1", "OUTLW", "")
                });

            newMap.Add("BOYLAT14",
                new[]
                {
                    new ENCResourceSymbolRef("BOYLAT14-A", "SOLD-1", "CHRED", "OUTLW"),
                    new ENCResourceSymbolRef("BOYLAT14-B", "SOLD-1", "OUTLW", "")
                });

            newMap.Add("BOYLAT23",
                new[]
                {
                    new ENCResourceSymbolRef("BOYLAT23-A", "SOLD-1", "CHGRN", "OUTLW"),
                    new ENCResourceSymbolRef("BOYLAT23-B", "SOLD-1", "OUTLW", "")
                });

            newMap.Add("BOYLAT24",
                new[]
                {
                    new ENCResourceSymbolRef("BOYLAT24-A", "SOLD-1", "CHRED", "OUTLW"),
                    new ENCResourceSymbolRef("BOYLAT24-B", "", "OUTLW", "")
                });

            newMap.Add("BOYMOR01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYMOR01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYMOR03",
                new[]
                {
                    new ENCResourceSymbolRef("BOYMOR03", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYMOR11",
                new[]
                {
                    new ENCResourceSymbolRef("BOYMOR11", "SOLD-1", "CHBLK", "CHBLK")
                });

            newMap.Add("BOYPIL01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYPIL01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYSAW12",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSAW12-A", "SOLD-1", "CHRED", "CHBLK"),
                    new ENCResourceSymbolRef("BOYSAW12-B", "", "OUTLW", "")
                });

            newMap.Add("BOYSPH01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSPH01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYSPP11",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSPP11-A", "SOLD-1", "CHYLW", "OUTLW"),
                    new ENCResourceSymbolRef("BOYSPP11-B", "", "OUTLW", "")
                });

            newMap.Add("BOYSPP15",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSPP15-A", "SOLD-1", "CHYLW", "OUTLW"),
                    new ENCResourceSymbolRef("BOYSPP15-B", "", "OUTLW", "")
                });

            newMap.Add("BOYSPP25",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSPP25-A", "SOLD-1", "CHYLW", "OUTLW"),
                    new ENCResourceSymbolRef("BOYSPP25-B", "", "OUTLW", "")
                });

            newMap.Add("BOYSPP35",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSPP35-A", "SOLD-1", "CHYLW", "OUTLW"),
                    new ENCResourceSymbolRef("BOYSPP35-B", "", "OUTLW", "")
                });

            newMap.Add("BOYSPR01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSPR01", "SOLD-2", "CHBLK", "CHBLK")
                });

            newMap.Add("BOYSUP01",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSUP01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BOYSUP02",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSUP02", "SOLD-2", "CHBLK", "CHBLK")
                });

            newMap.Add("BOYSUP03",
                new[]
                {
                    new ENCResourceSymbolRef("BOYSUP03", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("BRIDGE01",
                new[]
                {
                    new ENCResourceSymbolRef("BRIDGE01", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("BRTHNO01",
                new[]
                {
                    new ENCResourceSymbolRef("BRTHNO01", "SOLD-1", "", "CHMGD")
                });

            // Empty pen name: filled from LANDF, no outline.
            newMap.Add("BUAARE02",
                new[]
                {
                    new ENCResourceSymbolRef("BUAARE02", "", "LANDF", "")
                });

            newMap.Add("BUIREL01",
                new[]
                {
                    new ENCResourceSymbolRef("BUIREL01", "SOLD-1", "LANDF", "LANDF")
                });

            newMap.Add("BUIREL04",
                new[]
                {
                    new ENCResourceSymbolRef("BUIREL04", "SOLD-1", "", "LANDF")
                });

            // The A layer is outlined in LANDF and the B layer is filled with it.
            newMap.Add("BUIREL05",
                new[]
                {
                    new ENCResourceSymbolRef("BUIREL05-A", "SOLD-1", "", "LANDF"),
                    new ENCResourceSymbolRef("BUIREL05-B", "SOLD-1", "LANDF", "")
                });

            newMap.Add("BUIREL13",
                new[]
                {
                    new ENCResourceSymbolRef("BUIREL13", "SOLD-2", "CHBLK", "CHBLK")
                });

            newMap.Add("BUIREL14",
                new[]
                {
                    new ENCResourceSymbolRef("BUIREL14", "SOLD-2", "", "CHBLK")
                });

            // BUIREL15 splits the same way into an outlined A layer and a filled B layer, both
            // CHBLK.
            newMap.Add("BUIREL15",
                new[]
                {
                    new ENCResourceSymbolRef("BUIREL15-A", "SOLD-2", "", "CHBLK"),
                    new ENCResourceSymbolRef("BUIREL15-B", "SOLD-2", "CHBLK", "")
                });

            newMap.Add("BUISGL01",
                new[]
                {
                    new ENCResourceSymbolRef("BUISGL01", "SOLD-1", "CHBRN", "LANDF")
                });

            newMap.Add("BUISGL11",
                new[]
                {
                    new ENCResourceSymbolRef("BUISGL11", "SOLD-2", "LANDF", "CHBLK")
                });

            newMap.Add("CAIRNS01",
                new[]
                {
                    new ENCResourceSymbolRef("CAIRNS01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("CAIRNS11",
                new[]
                {
                    new ENCResourceSymbolRef("CAIRNS11", "SOLD-2", "", "CHBLK")
                });
            newMap.Add("CBLARE51",
                new[]
                {
                    new ENCResourceSymbolRef("CBLARE51", "SOLD-3", "", "CHMGF")
                });

            // The A layer names CHWHT and CHMGF, the B layer only LANDF; SISTAT02 below uses a
            // similar three-layer variant.
            newMap.Add("CGUSTA02",
                new[]
                {
                    new ENCResourceSymbolRef("CGUSTA02-A", "SOLD-2", "CHWHT", "CHMGF"),
                    new ENCResourceSymbolRef("CGUSTA02-B", "", "LANDF", "")
                });

            newMap.Add("CHCRDEL1",
                new[]
                {
                    new ENCResourceSymbolRef("CHCRDEL1", "SOLD-1", "", "CHCOR")
                });

            newMap.Add("CHCRID01",
                new[]
                {
                    new ENCResourceSymbolRef("CHCRID01", "SOLD-1", "", "CHCOR")
                });

            newMap.Add("CHIMNY01",
                new[]
                {
                    new ENCResourceSymbolRef("CHIMNY01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("CHIMNY11",
                new[]
                {
                    new ENCResourceSymbolRef("CHIMNY11", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("CHINFO06",
                new[]
                {
                    new ENCResourceSymbolRef("CHINFO06", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("CHINFO07",
                new[]
                {
                    new ENCResourceSymbolRef("CHINFO07", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("CHINFO08",
                new[]
                {
                    new ENCResourceSymbolRef("CHINFO08", "SOLD-1", "", "NINFO")
                });

            newMap.Add("CHINFO09",
                new[]
                {
                    new ENCResourceSymbolRef("CHINFO09", "SOLD-1", "", "NINFO")
                });

            newMap.Add("CHINFO10",
                new[]
                {
                    new ENCResourceSymbolRef("CHINFO10", "SOLD-1", "", "ADINF")
                });

            newMap.Add("CHINFO11",
                new[]
                {
                    new ENCResourceSymbolRef("CHINFO11", "SOLD-1", "", "ADINF")
                });

            newMap.Add("CHKPNT01",
                new[]
                {
                    new ENCResourceSymbolRef("CHKPNT01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("CHKSYM01",
                new[]
                {
                    new ENCResourceSymbolRef("CHKSYM01", "", "OUTLW", "")
                });

            newMap.Add("CHRVDEL1",
                new[]
                {
                    new ENCResourceSymbolRef("CHRVDEL1", "SOLD-3", "", "CHCOR")
                });

            newMap.Add("CHRVDEL2",
                new[]
                {
                    new ENCResourceSymbolRef("CHRVDEL2", "SOLD-3", "", "CHCOR")
                });

            newMap.Add("CHRVID01",
                new[]
                {
                    new ENCResourceSymbolRef("CHRVID01", "SOLD-3", "", "CHCOR")
                });

            newMap.Add("CHRVID02",
                new[]
                {
                    new ENCResourceSymbolRef("CHRVID02", "SOLD-3", "", "CHCOR")
                });

            newMap.Add("CHDATD01",
                new[]
                {
                    new ENCResourceSymbolRef("CHDATD01", "SOLD-2", "", "CHMGD")
                });

            newMap.Add("CLRLIN01",
                new[]
                {
                    new ENCResourceSymbolRef("CLRLIN01", "", "NINFO", "")
                });

            newMap.Add("CRANES01",
                new[]
                {
                    new ENCResourceSymbolRef("CRANES01", "SOLD-2", "", "LANDF")
                });

            newMap.Add("CTNARE51",
                new[]
                {
                    new ENCResourceSymbolRef("CTNARE51", "SOLD-2", "", "TRFCF")
                });

            newMap.Add("CTYARE51",
                new[]
                {
                    new ENCResourceSymbolRef("CTYARE51", "SOLD-2", "", "TRFCF")
                });

            newMap.Add("CTYARE71",
                new[]
                {
                    new ENCResourceSymbolRef("CTYARE71-A", "SOLD-2", "", "TRFCF"),
                    new ENCResourceSymbolRef("CTYARE71-B", "SOLD-1", "", "CHMGD")
                });

            // QUESMRK1 is placed twice, 3.78 mm either side of the CURDEF01 resource, both in
            // CHGRD.
            newMap.Add("CURDEF01",
                new[]
                {
                    new ENCResourceSymbolRef("CURDEF01", "SOLD-1", "", "CHGRD"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHGRD", TranslateBy(-3.78, 0)),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHGRD", TranslateBy(3.78, 0))
                });

            newMap.Add("CURENT01",
                new[]
                {
                    new ENCResourceSymbolRef("CURENT01", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("CURSRA01",
                new[]
                {
                    new ENCResourceSymbolRef("CURSRA01", "SOLD-3", "", "CURSR"),
                });

            newMap.Add("CURSRA02",
                new[]
                {
                    new ENCResourceSymbolRef("CURSRA02", "SOLD-1", "", "CURSR"),
                });

            newMap.Add("CURSRB01",
                new[]
                {
                    new ENCResourceSymbolRef("CURSRB01", "SOLD-3", "", "CURSR"),
                });

            newMap.Add("CURSRB02",
                new[]
                {
                    new ENCResourceSymbolRef("CURSRB02", "SOLD-1", "", "CURSR"),
                });

            // The three DANGER entries share pen DASH-DANGER and CHBLK and differ in their other
            // brush: DEPVS, none, or DEPIT. OBSTRN01 to OBSTRN03 follow the same scheme with
            // DASH-OBSTRN.
            newMap.Add("DANGER01",
                new[]
                {
                    new ENCResourceSymbolRef("DANGER01", "DASH-DANGER", "DEPVS", "CHBLK")
                });

            newMap.Add("DANGER02",
                new[]
                {
                    new ENCResourceSymbolRef("DANGER02", "DASH-DANGER", "", "CHBLK")
                });

            newMap.Add("DANGER03",
                new[]
                {
                    new ENCResourceSymbolRef("DANGER03", "DASH-DANGER", "DEPIT", "CHBLK")
                });

            newMap.Add("DAYSQR01",
                new[]
                {
                    new ENCResourceSymbolRef("DAYSQR01-A", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("DAYSQR01-B", "", "CHMGD", "")
                });

            newMap.Add("DAYSQR21",
                new[]
                {
                    new ENCResourceSymbolRef("DAYSQR21", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("DAYTRI01",
                new[]
                {
                    new ENCResourceSymbolRef("DAYTRI01-A", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("DAYTRI01-B", "", "CHMGD", "")
                });

            newMap.Add("DAYTRI05",
                new[]
                {
                    new ENCResourceSymbolRef("DAYTRI05-A", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("DAYTRI05-B", "", "CHMGD", "")
                });

            newMap.Add("DAYTRI21",
                new[]
                {
                    new ENCResourceSymbolRef("DAYTRI21", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("DAYTRI25",
                new[]
                {
                    new ENCResourceSymbolRef("DAYTRI25", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("DIRBOY01",
                new[]
                {
                    new ENCResourceSymbolRef("DIRBOY01-A", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("DIRBOY01-B", "SOLD-2", "", "CHMGD")
                });

            // DIRBOYB1 draws the same three resources but swaps the CHRED and CHGRN keys of the B
            // and C layers.
            newMap.Add("DIRBOYA1",
                new[]
                {
                    new ENCResourceSymbolRef("DIRBOYA1-A", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("DIRBOYA1-B", "SOLD-2", "", "CHRED"),
                    new ENCResourceSymbolRef("DIRBOYA1-C", "SOLD-2", "", "CHGRN")
                });

            newMap.Add("DIRBOYB1",
                new[]
                {
                    new ENCResourceSymbolRef("DIRBOYA1-A", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("DIRBOYA1-B", "SOLD-2", "", "CHGRN"),
                    new ENCResourceSymbolRef("DIRBOYA1-C", "SOLD-2", "", "CHRED")
                });

            newMap.Add("DISMAR03",
                new[]
                {
                    new ENCResourceSymbolRef("DISMAR03", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("DISMAR04",
                new[]
                {
                    new ENCResourceSymbolRef("DISMAR04", "SOLD-1", "", "CHMGD")
                });

            // One of the few entries with a fifth argument, here 75; DWRUTE51, TSLDEF51 and
            // TSSLPT51 pass the same value.
            newMap.Add("DNGHILIT",
                new[]
                {
                    new ENCResourceSymbolRef("DNGHILIT", "SOLD-3", "DNGHL", "DNGHL", 75)
                });

            newMap.Add("DOMES001",
                new[]
                {
                    new ENCResourceSymbolRef("DOMES001", "SOLD-1", "", "LANDF")
                });

            newMap.Add("DOMES011",
                new[]
                {
                    new ENCResourceSymbolRef("DOMES011", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("DRFSTA01",
                new[]
                {
                    new ENCResourceSymbolRef("DRFSTA01", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("DSHAER01",
                new[]
                {
                    new ENCResourceSymbolRef("DSHAER01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("DSHAER11",
                new[]
                {
                    new ENCResourceSymbolRef("DSHAER11", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("DWRTPT51",
                new[]
                {
                    new ENCResourceSymbolRef("DWRTPT51", "SOLD-1", "", "TRFCF")
                });

            newMap.Add("DWRUTE51",
                new[]
                {
                    new ENCResourceSymbolRef("DWRUTE51", "SOLD-1", "TRFCD", "TRFCD", 75)
                });

            newMap.Add("EBBSTR01",
                new[]
                {
                    new ENCResourceSymbolRef("EBBSTR01", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("EBLVRM11",
                new[]
                {
                    new ENCResourceSymbolRef("EBLVRM11", "", "NINFO", "")
                });

            newMap.Add("ENTRES51",
                new[]
                {
                    new ENCResourceSymbolRef("ENTRES51", "SOLD-3", "", "TRFCF")
                });

            newMap.Add("ENTRES61",
                new[]
                {
                    new ENCResourceSymbolRef("ENTRES61-A", "SOLD-3", "", "TRFCF"),
                    new ENCResourceSymbolRef("ENTRES61-B", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ENTRES71",
                new[]
                {
                    new ENCResourceSymbolRef("ENTRES71-A", "SOLD-3", "", "TRFCF"),
                    new ENCResourceSymbolRef("ENTRES71-B", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ERBLTIK1",
                new[]
                {
                    new ENCResourceSymbolRef("ERBLTIK1", "SOLD-2", "", "NINFO")
                });

            newMap.Add("ERBLTIK2",
                new[]
                {
                    new ENCResourceSymbolRef("ERBLTIK2", "SOLD-1", "", "NINFO")
                });
 
            newMap.Add("ESSARE01",
                new[]
                {
                    new ENCResourceSymbolRef("ESSARE01", "SOLD-2", "", "CHMGF")
                });

            newMap.Add("EVENTS02",
                new[]
                {
                    new ENCResourceSymbolRef("EVENTS02-A", "SOLD-1", "", "NINFO"),
                    new ENCResourceSymbolRef("EVENTS02-B", "SOLD-1", "NINFO", "")
                });

            newMap.Add("EVENTS03",
                new[]
                {
                    new ENCResourceSymbolRef("EVENTS03-A", "SOLD-1", "", "NINFO"),
                    new ENCResourceSymbolRef("EVENTS03-B", "SOLD-1", "NINFO", "")
                });

            newMap.Add("FAIRWY51",
                new[]
                {
                    new ENCResourceSymbolRef("FAIRWY51", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("FAIRWY52",
                new[]
                {
                    new ENCResourceSymbolRef("FAIRWY52", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("FLASTK01",
                new[]
                {
                    new ENCResourceSymbolRef("FLASTK01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("FLASTK11",
                new[]
                {
                    new ENCResourceSymbolRef("FLASTK11", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("FLDSTR01",
                new[]
                {
                    new ENCResourceSymbolRef("FLDSTR01", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("FLGSTF01",
                new[]
                {
                    new ENCResourceSymbolRef("FLGSTF01", "SOLD-2", "", "LANDF")
                });

            newMap.Add("FLTHAZ02",
                new[]
                {
                    new ENCResourceSymbolRef("FLTHAZ02", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("FOGSIG01",
                new[]
                {
                    new ENCResourceSymbolRef("FOGSIG01", "SOLD-2", "", "CHMGF")
                });

            newMap.Add("FORSTC01",
                new[]
                {
                    new ENCResourceSymbolRef("FORSTC01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("FORSTC11",
                new[]
                {
                    new ENCResourceSymbolRef("FORSTC11", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("FOULGND1",
                new[]
                {
                    new ENCResourceSymbolRef("FOULGND1", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("FRYARE51",
                new[]
                {
                    new ENCResourceSymbolRef("FRYARE51", "SOLD-1", "", "CHMGF")
                });

            newMap.Add("FRYARE52",
                new[]
                {
                    new ENCResourceSymbolRef("FRYARE52", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("FSHFAC02",
                new[]
                {
                    new ENCResourceSymbolRef("FSHFAC02", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("FSHFAC03",
                new[]
                {
                    new ENCResourceSymbolRef("FSHFAC03", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("FSHGRD01",
                new[]
                {
                    new ENCResourceSymbolRef("FSHGRD01", "SOLD-2", "", "CHGRD")
                });

            // The B layer uses pen DASH-FSHHAV01, an ID not listed in penStrokeMap.
            newMap.Add("FSHHAV01",
                new[]
                {
                    new ENCResourceSymbolRef("FSHHAV01-A", "SOLD-2", "", "CHGRD"),
                    new ENCResourceSymbolRef("FSHHAV01-B", "DASH-FSHHAV01", "", "CHGRD")
                });

            newMap.Add("FSHRES51",
                new[]
                {
                    new ENCResourceSymbolRef("FSHRES51", "SOLD-2", "", "CHMGF")
                });

            newMap.Add("FSHRES61",
                new[]
                {
                    new ENCResourceSymbolRef("FSHRES61-A", "SOLD-2", "", "CHMGF"),
                    new ENCResourceSymbolRef("FSHRES61-B", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("FSHRES71",
                new[]
                {
                    new ENCResourceSymbolRef("FSHRES71-A", "SOLD-2", "", "CHMGF"),
                    new ENCResourceSymbolRef("FSHRES71-B", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("GATCON03",
                new[]
                {
                    new ENCResourceSymbolRef("GATCON03", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("GATCON04",
                new[]
                {
                    new ENCResourceSymbolRef("GATCON04", "SOLD-1", "", "CHMGD")
                });
                
            newMap.Add("HILTOP01",
                new[]
                {
                    new ENCResourceSymbolRef("HILTOP01", "SOLD-3", "LANDF", "")
                });

            newMap.Add("HILTOP11",
                new[]
                {
                    new ENCResourceSymbolRef("HILTOP11", "SOLD-6", "CHBLK", "")
                });

            newMap.Add("HRBFAC09",
                new[]
                {
                    new ENCResourceSymbolRef("HRBFAC09", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("HULKES01",
                new[]
                {
                    new ENCResourceSymbolRef("HULKES01", "SOLD-2", "CHBRN", "CSTLN")
                });

            // Two passes over one resource, SOLD-4 in CHBLK and then SOLD-2 in CHYLW on top.
            newMap.Add("INDHLT01",
                new[]
                {
                    new ENCResourceSymbolRef("INDHLT01", "SOLD-4", "", "CHBLK"),
                    new ENCResourceSymbolRef("INDHLT01", "SOLD-2", "", "CHYLW")
                });

            newMap.Add("INFARE51",
                new[]
                {
                    new ENCResourceSymbolRef("INFARE51", "SOLD-2", "", "CHMGF")
                });

            newMap.Add("INFORM01",
                new[]
                {
                    new ENCResourceSymbolRef("INFORM01", "SOLD-2", "", "CHMGD")
                });

            // Its second path is refilled with NODTA by the substring rule in CreateSymbolDrawing.
            newMap.Add("ISODGR01",
                new[]
                {
                    new ENCResourceSymbolRef("ISODGR01", "SOLD-1", "CHMGD", "CHMGD")
                });

            newMap.Add("ITZARE51",
                new[]
                {
                    new ENCResourceSymbolRef("ITZARE51", "SOLD-1", "", "CHMGF")
                });

            newMap.Add("JJCROS01",
                new[]
                {
                    new ENCResourceSymbolRef("JJCROS01", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("JJWRNHILIT",
                new[]
                {
                    new ENCResourceSymbolRef("JJWRNHILIT", "SOLD-4", "", "CHBLK"),
                    new ENCResourceSymbolRef("JJWRNHILIT", "SOLD-2", "", "CHYLW")
                });

            newMap.Add("JJWHOV01",
                new[]
                {
                    new ENCResourceSymbolRef("JJWHOV01", "SOLD-1", "", "NINFO")
                });

            newMap.Add("JJACHARE",
                new[]
                {
                    new ENCResourceSymbolRef("JJACHARE", "SOLD-2", "", "NINFO")
                });

            newMap.Add("JJACHAREDNGHL",
                new[]
                {
                    new ENCResourceSymbolRef("JJACHARE", "SOLD-2", "", "DNGHL")
                });

            newMap.Add("JJMSISYM",
                new[]
                {
                    new ENCResourceSymbolRef("JJMSISYM", "SOLD-2", "", "NINFO")
                });

            newMap.Add("JJMSIARE",
                new[]
                {
                    new ENCResourceSymbolRef("JJMSIARE", "SOLD-2", "", "NINFO")
                });

            // LIGHTS11, LIGHTS12, LIGHTS13 and LITDEF11 each pass 50 as a fifth argument alongside
            // their own colour and OUTLW.
            newMap.Add("LIGHTS11",
                new[]
                {
                    new ENCResourceSymbolRef("LIGHTS11", "SOLD-1", "LITRD", "OUTLW", 50)
                });

            newMap.Add("LIGHTS12",
                new[]
                {
                    new ENCResourceSymbolRef("LIGHTS12", "SOLD-1", "LITGN", "OUTLW", 50)
                });

            newMap.Add("LIGHTS13",
                new[]
                {
                    new ENCResourceSymbolRef("LIGHTS13", "SOLD-1", "LITYW", "OUTLW", 50)
                });

            newMap.Add("LIGHTS81",
                new[]
                {
                    new ENCResourceSymbolRef("LIGHTS81", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("LIGHTS82",
                new[]
                {
                    new ENCResourceSymbolRef("LIGHTS82", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("LITDEF11",
                new[]
                {
                    new ENCResourceSymbolRef("LITDEF11", "SOLD-1", "CHMGD", "OUTLW", 50)
                });

            newMap.Add("LITFLT01",
                new[]
                {
                    new ENCResourceSymbolRef("LITFLT01", "SOLD-2", "", "CHBLK")
                });

            // The A layer is filled in CHBLK and the B layer is outlined in CHBLK.
            newMap.Add("LITFLT02",
                new[]
                {
                    new ENCResourceSymbolRef("LITFLT02-A", "SOLD-1", "CHBLK", ""),
                    new ENCResourceSymbolRef("LITFLT02-B", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("LITVES01",
                new[]
                {
                    new ENCResourceSymbolRef("LITVES01", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("LITVES02",
                new[]
                {
                    new ENCResourceSymbolRef("LITVES02", "SOLD-1", "CHBLK", "CHBLK")
                });

            newMap.Add("LNDARE01",
                new[]
                {
                    new ENCResourceSymbolRef("LNDARE01", "SOLD-2", "LANDA", "CSTLN")
                });

            newMap.Add("LOCMAG01",
                new[]
                {
                    new ENCResourceSymbolRef("LOCMAG01", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("LOCMAG51",
                new[]
                {
                    new ENCResourceSymbolRef("LOCMAG51", "SOLD-2", "", "CHMGF")
                });

            newMap.Add("LOWACC01",
                new[]
                {
                    new ENCResourceSymbolRef("LOWACC01", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("MAGVAR01",
                new[]
                {
                    new ENCResourceSymbolRef("MAGVAR01", "SOLD-1", "CHMGD", "CHMGD")
                });

            newMap.Add("MAGVAR51",
                new[]
                {
                    new ENCResourceSymbolRef("MAGVAR51", "SOLD-1", "CHMGF", "CHMGF")
                });

            newMap.Add("MARCUL02",
                new[]
                {
                    new ENCResourceSymbolRef("MARCUL02", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("MONUMT02",
                new[]
                {
                    new ENCResourceSymbolRef("MONUMT02-A", "SOLD-1", "", "LANDF"),
                    new ENCResourceSymbolRef("MONUMT02-B", "SOLD-1", "", "LANDF")
                });

            newMap.Add("MONUMT12",
                new[]
                {
                    new ENCResourceSymbolRef("MONUMT12-A", "SOLD-2", "", "CHBLK"),
                    new ENCResourceSymbolRef("MONUMT12-B", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("MORFAC03",
                new[]
                {
                    new ENCResourceSymbolRef("MORFAC03", "SOLD-2", "LANDA", "CHBLK")
                });

            newMap.Add("MORFAC04",
                new[]
                {
                    new ENCResourceSymbolRef("MORFAC04", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("MSTCON04",
                new[]
                {
                    new ENCResourceSymbolRef("MSTCON04", "SOLD-1", "", "LANDF")
                });

            newMap.Add("MSTCON14",
                new[]
                {
                    new ENCResourceSymbolRef("MSTCON14", "SOLD-2", "", "CHBLK")
                });

            // Its second and third paths are refilled with NODTA by the substring rule in
            // CreateSymbolDrawing.
            newMap.Add("NEWOBJ01",
                new[]
                {
                    new ENCResourceSymbolRef("NEWOBJ01", "SOLD-1", "CHMGD", "CHMGD")
                });

            // The A layer names SCLBR in both brush positions, the B layer only as its last brush.
            newMap.Add("NORTHAR1",
                new[]
                {
                    new ENCResourceSymbolRef("NORTHAR1-A", "SOLD-2", "SCLBR", "SCLBR"),
                    new ENCResourceSymbolRef("NORTHAR1-B", "SOLD-2", "", "SCLBR")
                });

            newMap.Add("NOTBRD11",
                new[]
                {
                    new ENCResourceSymbolRef("NOTBRD11", "SOLD-2", "", "CHBLK")
                });

            // Pen DASH-OBSTRN with DEPVS; see the DANGER entries for the same scheme.
            newMap.Add("OBSTRN01",
                new[]
                {
                    new ENCResourceSymbolRef("OBSTRN01", "DASH-OBSTRN", "DEPVS", "CHBLK")
                });

            newMap.Add("OBSTRN02",
                new[]
                {
                    new ENCResourceSymbolRef("OBSTRN02", "DASH-OBSTRN", "", "CHBLK")
                });

            newMap.Add("OBSTRN03",
                new[]
                {
                    new ENCResourceSymbolRef("OBSTRN03", "DASH-OBSTRN", "DEPIT", "CHBLK")
                });

            newMap.Add("OBSTRN11",
                new[]
                {
                    new ENCResourceSymbolRef("OBSTRN11", "SOLD-2", "LANDA", "CSTLN")
                });

            newMap.Add("OFSPLF01",
                new[]
                {
                    new ENCResourceSymbolRef("OFSPLF01-A", "SOLD-2", "", "CHBLK"),
                    new ENCResourceSymbolRef("OFSPLF01-B", "", "CHBLK", "")
                });

            newMap.Add("OSPONE02",
                new[]
                {
                    new ENCResourceSymbolRef("OSPONE02", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("OSPONE03",
                new[]
                {
                    new ENCResourceSymbolRef("OSPONE03", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("OSPSIX02",
                new[]
                {
                    new ENCResourceSymbolRef("OSPSIX02", "SOLD-5", "", "SHIPS")
                });

            newMap.Add("OSPSIX03",
                new[]
                {
                    new ENCResourceSymbolRef("OSPSIX03", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("OWNSHP01",
                new[]
                {
                    new ENCResourceSymbolRef("OWNSHP01", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("OWNSHP02",
                new[]
                {
                    new ENCResourceSymbolRef("OWNSHP02", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("OWNSHP05",
                new[]
                {
                    new ENCResourceSymbolRef("OWNSHP05", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("PASTRK01",
                new[]
                {
                    new ENCResourceSymbolRef("PASTRK01", "SOLD-2", "", "PSTRK")
                });

            newMap.Add("PASTRK02",
                new[]
                {
                    new ENCResourceSymbolRef("PASTRK02", "SOLD-2", "", "SYTRK")
                });

            newMap.Add("PASTRK03",
                new[]
                {
                    new ENCResourceSymbolRef("PASTRK03", "SOLD-2", "", "PSTRK")
                });

            newMap.Add("PASTRK04",
                new[]
                {
                    new ENCResourceSymbolRef("PASTRK04", "SOLD-2", "", "SYTRK")
                });

            // Matches the PILB substring rule in CreateSymbolDrawing, so only its third path is
            // filled.
            newMap.Add("PILBOP02",
                new[]
                {
                    new ENCResourceSymbolRef("PILBOP02", "SOLD-1", "CHMGD", "CHMGD")
                });

            newMap.Add("PILPNT02",
                new[]
                {
                    new ENCResourceSymbolRef("PILPNT02", "SOLD-1", "CHBLK", "CHBLK")
                });

            newMap.Add("PLNPOS01",
                new[]
                {
                    new ENCResourceSymbolRef("PLNPOS01", "SOLD-1", "", "PLRTE")
                });

            newMap.Add("PLNPOS02",
                new[]
                {
                    new ENCResourceSymbolRef("PLNPOS02", "SOLD-1", "", "PLRTE")
                });

            newMap.Add("PLNSPD03",
                new[]
                {
                    new ENCResourceSymbolRef("PLNSPD03", "SOLD-1", "", "PLRTE")
                });

            newMap.Add("PLNSPD04",
                new[]
                {
                    new ENCResourceSymbolRef("PLNSPD04", "SOLD-1", "", "APLRT")
                });

            newMap.Add("POSGEN01",
                new[]
                {
                    new ENCResourceSymbolRef("POSGEN01", "SOLD-1", "LANDF", "LANDF")
                });

            newMap.Add("POSGEN03",
                new[]
                {
                    new ENCResourceSymbolRef("POSGEN03", "SOLD-2", "CHBLK", "CHBLK")
                });

            newMap.Add("POSGEN04",
                new[]
                {
                    new ENCResourceSymbolRef("POSGEN04", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("POSITN02",
                new[]
                {
                    new ENCResourceSymbolRef("POSITN02", "SOLD-1", "", "NINFO")
                });

            newMap.Add("POSITN03",
                new[]
                {
                    new ENCResourceSymbolRef("POSITN03", "SOLD-1", "", "NINFO")
                });

            newMap.Add("PRCARE12",
                new[]
                {
                    new ENCResourceSymbolRef("PRCARE12", "SOLD-1", "", "TRFCD")
                });

            newMap.Add("PRCARE51",
                new[]
                {
                    new ENCResourceSymbolRef("PRCARE51", "SOLD-1", "", "TRFCF")
                });

            newMap.Add("PRDINS02",
                new[]
                {
                    new ENCResourceSymbolRef("PRDINS02", "SOLD-1", "CHBRN", "LANDF")
                });

            newMap.Add("PRICKE03",
                new[]
                {
                    new ENCResourceSymbolRef("PRICKE03", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("PRICKE04",
                new[]
                {
                    new ENCResourceSymbolRef("PRICKE04", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("PSSARE01",
                new[]
                {
                    new ENCResourceSymbolRef("PSSARE01", "SOLD-3", "", "CHMGF")
                });

            newMap.Add("QUAPOS01",
                new[]
                {
                    new ENCResourceSymbolRef("QUAPOS01", "SOLD-1", "", "CHBLK")
                });

            // Three layers: two outlined LANDF parts and a C part with an empty pen name, filled
            // only.
            newMap.Add("QUARRY01",
                new[]
                {
                    new ENCResourceSymbolRef("QUARRY01-A", "SOLD-2", "", "LANDF"),
                    new ENCResourceSymbolRef("QUARRY01-B", "SOLD-1", "", "LANDF"),
                    new ENCResourceSymbolRef("QUARRY01-C", "", "LANDF", "")
                });

            // QUESMRK1 is also the name of CreatePen's fallback pen resource and the overlay that
            // several definitions place through TranslateBy.
            newMap.Add("QUESMRK1",
                new[]
                {
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RACNSP01",
                new[]
                {
                    new ENCResourceSymbolRef("RACNSP01", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RADRFL03",
                new[]
                {
                    new ENCResourceSymbolRef("RADRFL03", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RASCAN01",
                new[]
                {
                    new ENCResourceSymbolRef("RASCAN01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("RASCAN11",
                new[]
                {
                    new ENCResourceSymbolRef("RASCAN11", "SOLD-2", "", "CHBLK")
                });

            // QUESMRK1 appears 5 mm either side of the RCLDEF01 resource and 1 mm lower.
            newMap.Add("RCLDEF01",
                new[]
                {
                    new ENCResourceSymbolRef("RCLDEF01", "SOLD-1", "", "CHMGD"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(-5, 1)),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(5, 1))
                });

            newMap.Add("RCTLPT52",
                new[]
                {
                    new ENCResourceSymbolRef("RCTLPT52", "SOLD-3", "", "CHMGD")
                });

            newMap.Add("RDOCAL02",
                new[]
                {
                    new ENCResourceSymbolRef("RDOCAL02", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RDOCAL03",
                new[]
                {
                    new ENCResourceSymbolRef("RDOCAL03", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RDOSTA02",
                new[]
                {
                    new ENCResourceSymbolRef("RDOSTA02", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RECDEF51",
                new[]
                {
                    new ENCResourceSymbolRef("RECDEF51", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("RECTRC55",
                new[]
                {
                    new ENCResourceSymbolRef("RECTRC55", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("RECTRC56",
                new[]
                {
                    new ENCResourceSymbolRef("RECTRC56", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("RECTRC57",
                new[]
                {
                    new ENCResourceSymbolRef("RECTRC57", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("RECTRC58",
                new[]
                {
                    new ENCResourceSymbolRef("RECTRC58", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("REFPNT02",
                new[]
                {
                    new ENCResourceSymbolRef("REFPNT02", "SOLD-1", "", "NINFO")
                });

            newMap.Add("RETRFL01",
                new[]
                {
                    new ENCResourceSymbolRef("RETRFL01", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RETRFL02",
                new[]
                {
                    new ENCResourceSymbolRef("RETRFL02", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("RFNERY01",
                new[]
                {
                    new ENCResourceSymbolRef("RFNERY01-A", "SOLD-1", "", "LANDF"),
                    new ENCResourceSymbolRef("RFNERY01-B", "SOLD-1", "", "LANDF"),
                    new ENCResourceSymbolRef("RFNERY01-C", "", "LANDF", "")
                });

            newMap.Add("RFNERY11",
                new[]
                {
                    new ENCResourceSymbolRef("RFNERY11-A", "SOLD-2", "", "CHBLK"),
                    new ENCResourceSymbolRef("RFNERY11-B", "SOLD-2", "", "CHBLK"),
                    new ENCResourceSymbolRef("RFNERY11-C", "", "CHBLK", "")
                });

            newMap.Add("ROLROL01",
                new[]
                {
                    new ENCResourceSymbolRef("ROLROL01", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("RSCSTA02",
                new[]
                {
                    new ENCResourceSymbolRef("RSCSTA02", "SOLD-1", "CHBLK", "CHBLK")
                });

            // A single QUESMRK1 sits 7.7 mm left and 1.3 mm up.
            newMap.Add("RSRDEF51",
                new[]
                {
                    new ENCResourceSymbolRef("RSRDEF51", "SOLD-2", "", "TRFCF"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(-7.7, -1.3))
                });

            // QUESMRK1 appears 5 mm either side on the same line.
            newMap.Add("RTLDEF51",
                new[]
                {
                    new ENCResourceSymbolRef("RTLDEF51", "SOLD-3", "", "CHMGD"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(-5, 0)),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(5, 0))
                });

            newMap.Add("RTPBCN02",
                new[]
                {
                    new ENCResourceSymbolRef("RTPBCN02", "SOLD-2", "", "CHMGD")
                });

            // In the SAFCON entries the tens digit picks a shared offset and the ones digit picks
            // SOUNDX0 to SOUNDX9. Each entry draws its digit twice at that offset, first with
            // SOLD-3 and DEPDW, then with SOLD-1 and SNDG2 over it. Tens digit 0 shifts 1.15 mm
            // left.
            newMap.Add("SAFCON00",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON01",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON02",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON03",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON04",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON05",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON06",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON07",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON08",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            newMap.Add("SAFCON09",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(-1.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-1.15, 0))
                });

            // Tens digit 1: 0.25 mm right.
            newMap.Add("SAFCON10",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON11",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON12",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON13",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON14",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON15",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON16",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON17",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON18",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            newMap.Add("SAFCON19",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(0.25, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(0.25, 0))
                });

            // Tens digit 2: 2.45 mm left for each digit except SAFCON21, which shifts 2.30 mm.
            newMap.Add("SAFCON20",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON21",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(-2.30, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-2.30, 0))
                });

            newMap.Add("SAFCON22",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON23",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON24",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON25",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON26",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON27",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON28",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            newMap.Add("SAFCON29",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(-2.45, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-2.45, 0))
                });

            // Tens digit 3: 5.15 mm left.
            newMap.Add("SAFCON30",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON31",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON32",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON33",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON34",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON35",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON36",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON37",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON38",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            newMap.Add("SAFCON39",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(-5.15, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-5.15, 0))
                });

            // Tens digit 4: 7.85 mm left.
            newMap.Add("SAFCON40",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON41",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON42",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON43",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON44",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON45",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON46",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON47",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON48",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            newMap.Add("SAFCON49",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(-7.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-7.85, 0))
                });

            // Tens digit 5: 2.75 mm right and 0.75 mm down.
            newMap.Add("SAFCON50",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON51",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON52",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON53",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON54",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON55",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON56",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON57",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON58",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            newMap.Add("SAFCON59",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(2.75, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(2.75, 0.75))
                });

            // Tens digit 6: 1.35 mm right and 0.75 mm down.
            newMap.Add("SAFCON60",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON61",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON62",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON63",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON64",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON65",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON66",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON67",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON68",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            newMap.Add("SAFCON69",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(1.35, 0.75)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(1.35, 0.75))
                });

            // Tens digit 7: 2.95 mm right.
            newMap.Add("SAFCON70",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON71",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON72",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON73",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON74",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON75",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON76",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON77",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON78",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            newMap.Add("SAFCON79",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(2.95, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(2.95, 0))
                });

            // Tens digit 8: 3.85 mm left.
            newMap.Add("SAFCON80",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON81",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON82",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON83",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON84",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON85",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON86",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON87",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON88",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            newMap.Add("SAFCON89",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(-3.85, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-3.85, 0))
                });

            // Tens digit 9: 1.55 mm right.
            newMap.Add("SAFCON90",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON91",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON92",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON93",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON94",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON95",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON96",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON97",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON98",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            newMap.Add("SAFCON99",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-3", "", "DEPDW", TranslateBy(1.55, 0)),
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(1.55, 0))
                });

            // Both layers use pen SOLD-4-FLAT; SCALEB11 repeats the layout with SNDG2 and SNDG1.
            newMap.Add("SCALEB10",
                new[]
                {
                    new ENCResourceSymbolRef("SCALEB10-A", "SOLD-4-FLAT", "", "CHGRD"),
                    new ENCResourceSymbolRef("SCALEB10-B", "SOLD-4-FLAT", "", "SCLBR")
                });

            newMap.Add("SCALEB11",
                new[]
                {
                    new ENCResourceSymbolRef("SCALEB11-A", "SOLD-4-FLAT", "", "SNDG2"),
                    new ENCResourceSymbolRef("SCALEB11-B", "SOLD-4-FLAT", "", "SNDG1")
                });

            newMap.Add("SEALLSTORM",
                new[]
                {
                    new ENCResourceSymbolRef("SEALLSTORM", "SOLD-2", "", "NINFO")
                });

            // Symbol IDs need not match resource names: this entry draws the resource
            // Quamero.AISSAFETYREAD, and the UNREAD entry its own counterpart.
            newMap.Add("SEALLAISSAFETYREAD",
                new[]
                {
                    new ENCResourceSymbolRef("Quamero.AISSAFETYREAD", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("SEALLAISSAFETYUNREAD",
                new[]
                {
                    new ENCResourceSymbolRef("Quamero.AISSAFETYUNREAD", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("SILBUI01",
                new[]
                {
                    new ENCResourceSymbolRef("SILBUI01", "SOLD-1", "CHBRN", "LANDF")
                });

            // Reuses the SILBUI01 resource with pen SOLD-2 and LANDF, CHBLK instead of CHBRN,
            // LANDF.
            newMap.Add("SILBUI11",
                new[]
                {
                    new ENCResourceSymbolRef("SILBUI01", "SOLD-2", "LANDF", "CHBLK")
                });

            // Three layers; the middle B layer names LANDF in both brush positions.
            newMap.Add("SISTAT02",
                new[]
                {
                    new ENCResourceSymbolRef("SISTAT02-A", "SOLD-2", "CHWHT", "CHMGF"),
                    new ENCResourceSymbolRef("SISTAT02-B", "SOLD-1", "LANDF", "LANDF"),
                    new ENCResourceSymbolRef("SISTAT02-C", "SOLD-2", "", "CHMGF")
                });

            newMap.Add("SMCFAC02",
                new[]
                {
                    new ENCResourceSymbolRef("SMCFAC02", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("SNDWAV02",
                new[]
                {
                    new ENCResourceSymbolRef("SNDWAV02", "SOLD-1", "", "CHGRD")
                });
            #region Numbers
            // In the SOUNDG entries the ones digit picks SOUNDX0 to SOUNDX9, drawn once with
            // SOLD-1 and SNDG1. The tens digit picks the offset: 0 none, 1 to 3 move left in 2.25
            // mm steps, 4 moves 2.25 mm right, 5 moves 1.25 mm down. SOUNDG23, for example, is
            // SOUNDX03 shifted 4.5 mm left.
            newMap.Add("SOUNDG00",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG01",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG02",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG03",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG04",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG05",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG06",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG07",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG08",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDG09",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG1")
                });

            // Tens digit 1: 2.25 mm left.
            newMap.Add("SOUNDG10",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG11",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG12",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG13",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG14",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG15",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG16",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG17",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG18",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDG19",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG1", TranslateBy(-2.25, 0))
                });

            // Tens digit 2: 4.5 mm left.
            newMap.Add("SOUNDG20",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG21",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG22",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG23",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG24",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG25",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG26",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG27",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG28",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDG29",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG1", TranslateBy(-4.5, 0))
                });

            // Tens digit 3: 6.75 mm left.
            newMap.Add("SOUNDG30",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG31",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG32",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG33",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG34",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG35",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG36",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG37",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG38",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDG39",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG1", TranslateBy(-6.75, 0))
                });

            // Tens digit 4: 2.25 mm right.
            newMap.Add("SOUNDG40",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG41",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG42",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG43",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG44",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG45",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG46",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG47",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG48",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDG49",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG1", TranslateBy(2.25, 0))
                });

            // Tens digit 5: 1.25 mm down with no horizontal shift.
            newMap.Add("SOUNDG50",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG51",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG52",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG53",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG54",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG55",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG56",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG57",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG58",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDG59",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG1", TranslateBy(0, 1.25))
                });

            // SOUNDGB1 and SOUNDGC2 draw their own resources with no offset.
            newMap.Add("SOUNDGB1",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDGB1", "SOLD-1", "", "SNDG1")
                });

            newMap.Add("SOUNDGC2",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDGC2", "SOLD-1", "", "SNDG1")
                });

            // SOUNDS mirrors SOUNDG digit for digit and offset for offset, using SNDG2 instead of
            // SNDG1.
            newMap.Add("SOUNDS00",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS01",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS02",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS03",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS04",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS05",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS06",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS07",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS08",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDS09",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2")
                });

            // Tens digit 1: 2.25 mm left, as in SOUNDG.
            newMap.Add("SOUNDS10",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS11",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS12",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS13",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS14",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS15",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS16",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS17",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS18",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            newMap.Add("SOUNDS19",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-2.25, 0))
                });

            // Tens digit 2: 4.5 mm left.
            newMap.Add("SOUNDS20",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS21",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS22",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS23",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS24",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS25",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS26",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS27",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS28",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            newMap.Add("SOUNDS29",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-4.5, 0))
                });

            // Tens digit 3: 6.75 mm left.
            newMap.Add("SOUNDS30",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS31",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS32",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS33",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS34",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS35",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS36",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS37",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS38",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            newMap.Add("SOUNDS39",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(-6.75, 0))
                });

            // Tens digit 4: 2.25 mm right.
            newMap.Add("SOUNDS40",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS41",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS42",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS43",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS44",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS45",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS46",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS47",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS48",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            newMap.Add("SOUNDS49",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(2.25, 0))
                });

            // Tens digit 5: 1.25 mm down.
            newMap.Add("SOUNDS50",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX00", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS51",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX01", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS52",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX02", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS53",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX03", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS54",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX04", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS55",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX05", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS56",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX06", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS57",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX07", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS58",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX08", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            newMap.Add("SOUNDS59",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDX09", "SOLD-1", "", "SNDG2", TranslateBy(0, 1.25))
                });

            // SOUNDSA1, SOUNDSB1 and SOUNDSC2 draw their own resources with no offset in SNDG2.
            newMap.Add("SOUNDSA1",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDSA1", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDSB1",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDSB1", "SOLD-1", "", "SNDG2")
                });

            newMap.Add("SOUNDSC2",
                new[]
                {
                    new ENCResourceSymbolRef("SOUNDSC2", "SOLD-1", "", "SNDG2")
                });
#endregion

            newMap.Add("SPRING02",
                new[]
                {
                    new ENCResourceSymbolRef("SPRING02", "SOLD-1", "CHGRD", "CHGRD")
                });

            newMap.Add("SWPARE51",
                new[]
                {
                    new ENCResourceSymbolRef("SWPARE51", "SOLD-1", "", "CHGRF")
                });

            newMap.Add("TIDCUR01",
                new[]
                {
                    new ENCResourceSymbolRef("TIDCUR01", "SOLD-1", "", "NINFO")
                });

            newMap.Add("TIDCUR02",
                new[]
                {
                    new ENCResourceSymbolRef("TIDCUR02", "SOLD-1", "", "NINFO")
                });

            newMap.Add("TIDCUR03",
                new[]
                {
                    new ENCResourceSymbolRef("TIDCUR03", "SOLD-1", "", "NINFO")
                });

            newMap.Add("TIDCUR04",
                new[]
                {
                    new ENCResourceSymbolRef("TIDCUR04", "SOLD-1", "", "NINFO")
                });

            newMap.Add("TIDCUR05",
                new[]
                {
                    new ENCResourceSymbolRef("TIDCUR05", "SOLD-1", "", "NINFO")
                });

            newMap.Add("TIDEHT01",
                new[]
                {
                    new ENCResourceSymbolRef("TIDEHT01", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("TIDSTR01",
                new[]
                {
                    new ENCResourceSymbolRef("TIDSTR01", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("TMARDEF1",
                new[]
                {
                    new ENCResourceSymbolRef("TMARDEF1", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TMARDEF2",
                new[]
                {
                    new ENCResourceSymbolRef("TMARDEF2", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TMBYRD01",
                new[]
                {
                    new ENCResourceSymbolRef("TMBYRD01", "SOLD-2", "", "LANDF")
                });

            newMap.Add("TNKCON02",
                new[]
                {
                    new ENCResourceSymbolRef("TNKCON02", "SOLD-1", "", "LANDF")
                });

            newMap.Add("TNKCON12",
                new[]
                {
                    new ENCResourceSymbolRef("TNKCON12", "SOLD-2", "", "CHBLK")
                });

            // The A layer is filled only and the B layer outlined only; TNKFRM11 repeats this in
            // CHBLK.
            newMap.Add("TNKFRM01",
                new[]
                {
                    new ENCResourceSymbolRef("TNKFRM01-A", "", "LANDF", ""),
                    new ENCResourceSymbolRef("TNKFRM01-B", "SOLD-1", "", "LANDF")
                });

            newMap.Add("TNKFRM11",
                new[]
                {
                    new ENCResourceSymbolRef("TNKFRM11-A", "", "CHBLK", ""),
                    new ENCResourceSymbolRef("TNKFRM11-B", "SOLD-2", "", "CHBLK")
                });

            // TOPMAR entries with an empty pen name are filled in CHBLK without an outline; the
            // others are SOLD-1 or SOLD-2 outlines in CHBLK.
            newMap.Add("TOPMAR02",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR02", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR04",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR04", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR05",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR05", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR06",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR06", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR07",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR07", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR08",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR08", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR10",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR10", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR12",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR12", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR13",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR13", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR14",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR14", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR16",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR16", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR17",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR17", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR18",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR18", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR22",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR22", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR24",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR24", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR25",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR25", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR26",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR26", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR27",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR27", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR28",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR28", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR30",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR30", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR32",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR32", "", "CHBLK", "")
                });

            newMap.Add("TOPMAR33",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR33", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR34",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR34", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR36",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR36", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR65",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR65", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR85",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR85", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR86",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR86", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOPMAR87",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR87", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("TOPMAR88",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR88", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("TOPMAR89",
                new[]
                {
                    new ENCResourceSymbolRef("TOPMAR89", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOWERS01",
                new[]
                {
                    new ENCResourceSymbolRef("TOWERS01", "SOLD-1", "", "LANDF")
                });

            newMap.Add("TOWERS02",
                new[]
                {
                    new ENCResourceSymbolRef("TOWERS02", "SOLD-1", "", "LANDF")
                });

            newMap.Add("TOWERS03",
                new[]
                {
                    new ENCResourceSymbolRef("TOWERS03", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOWERS05",
                new[]
                {
                    new ENCResourceSymbolRef("TOWERS05", "SOLD-1", "", "LANDF")
                });

            newMap.Add("TOWERS12",
                new[]
                {
                    new ENCResourceSymbolRef("TOWERS12", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TOWERS15",
                new[]
                {
                    new ENCResourceSymbolRef("TOWERS15", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("TREPNT04",
                new[]
                {
                    new ENCResourceSymbolRef("TREPNT04", "SOLD-1", "", "LANDF")
                });

            newMap.Add("TREPNT05",
                new[]
                {
                    new ENCResourceSymbolRef("TREPNT05", "SOLD-1", "", "LANDF")
                });

            // QUESMRK1 appears 4.7 mm either side and 0.8 mm lower; the base layer passes 75 as a
            // fifth argument.
            newMap.Add("TSLDEF51",
                new[]
                {
                    new ENCResourceSymbolRef("TSLDEF51", "SOLD-1", "CHMGD", "CHMGD", 75),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(-4.7, 0.8)),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(4.7, 0.8))
                });

            newMap.Add("TSSCRS51",
                new[]
                {
                    new ENCResourceSymbolRef("TSSCRS51", "SOLD-2", "", "TRFCF")
                });

            newMap.Add("TSSLPT51",
                new[]
                {
                    new ENCResourceSymbolRef("TSSLPT51", "SOLD-1", "CHMGD", "CHMGD", 75)
                });

            newMap.Add("TSSRON51",
                new[]
                {
                    new ENCResourceSymbolRef("TSSRON51", "SOLD-1", "", "TRFCF")
                });

            // QUESMRK1 appears 4.7 mm either side on the same line.
            newMap.Add("TWRDEF51",
                new[]
                {
                    new ENCResourceSymbolRef("TWRDEF51", "SOLD-3", "", "CHMGD"),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(-4.7, 0)),
                    new ENCResourceSymbolRef("QUESMRK1", "SOLD-1", "", "CHMGD", TranslateBy(4.7, 0))
                });

            newMap.Add("TWRTPT52",
                new[]
                {
                    new ENCResourceSymbolRef("TWRTPT52", "SOLD-3", "", "CHMGD")
                });

            newMap.Add("TWRTPT53",
                new[]
                {
                    new ENCResourceSymbolRef("TWRTPT53", "SOLD-3", "", "CHMGD")
                });

            // Layer A uses pen DASH-UWTROC with DEPVS, layer B a solid CHBLK outline; WRECKS05
            // follows the same scheme with DASH-WRECK.
            newMap.Add("UWTROC03",
                new[]
                {
                    new ENCResourceSymbolRef("UWTROC03-A", "DASH-UWTROC", "DEPVS", "CHBLK"),
                    new ENCResourceSymbolRef("UWTROC03-B", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("UWTROC04",
                new[]
                {
                    new ENCResourceSymbolRef("UWTROC04", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("VECGND01",
                new[]
                {
                    new ENCResourceSymbolRef("VECGND01", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("VECGND02",
                new[]
                {
                    new ENCResourceSymbolRef("VECGND02", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("VECGND21",
                new[]
                {
                    new ENCResourceSymbolRef("VECGND21", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("VECGND22",
                new[]
                {
                    new ENCResourceSymbolRef("VECGND22", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("VECWTR01",
                new[]
                {
                    new ENCResourceSymbolRef("VECWTR01", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("VECWTR02",
                new[]
                {
                    new ENCResourceSymbolRef("VECWTR02", "SOLD-2", "", "SHIPS")
                });

            newMap.Add("VECWTR21",
                new[]
                {
                    new ENCResourceSymbolRef("VECWTR21", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("VECWTR22",
                new[]
                {
                    new ENCResourceSymbolRef("VECWTR22", "SOLD-2", "", "ARPAT")
                });

            newMap.Add("WATTUR02",
                new[]
                {
                    new ENCResourceSymbolRef("WATTUR02", "SOLD-1", "", "CHGRD")
                });

            // The WAYPNT entries differ mainly in pen width ID and in PLRTE versus APLRT.
            newMap.Add("WAYPNT01",
                new[]
                {
                    new ENCResourceSymbolRef("WAYPNT01", "SOLD-4", "", "PLRTE")
                });

            newMap.Add("WAYPNT02",
                new[]
                {
                    new ENCResourceSymbolRef("WAYPNT02", "SOLD-3", "", "PLRTE")
                });

            newMap.Add("WAYPNT03",
                new[]
                {
                    new ENCResourceSymbolRef("WAYPNT03", "SOLD-2", "", "APLRT")
                });

            newMap.Add("WAYPNT04",
                new[]
                {
                    new ENCResourceSymbolRef("WAYPNT04", "SOLD-1", "", "APLRT")
                });

            newMap.Add("WAYPNT11",
                new[]
                {
                    new ENCResourceSymbolRef("WAYPNT11", "SOLD-2", "", "PLRTE")
                });

            newMap.Add("WEDKLP03",
                new[]
                {
                    new ENCResourceSymbolRef("WEDKLP03", "SOLD-1", "", "CHGRD")
                });

            newMap.Add("WIMCON01",
                new[]
                {
                    new ENCResourceSymbolRef("WIMCON01", "SOLD-2", "", "LANDF")
                });

            newMap.Add("WIMCON11",
                new[]
                {
                    new ENCResourceSymbolRef("WIMCON11", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("WNDFRM51",
                new[]
                {
                    new ENCResourceSymbolRef("WNDFRM51", "SOLD-1", "", "LANDF")
                });

            newMap.Add("WNDFRM61",
                new[]
                {
                    new ENCResourceSymbolRef("WNDFRM61", "SOLD-2", "", "CHBLK")
                });

            newMap.Add("WNDMIL02",
                new[]
                {
                    new ENCResourceSymbolRef("WNDMIL02", "SOLD-1", "", "LANDF")
                });

            newMap.Add("WNDMIL12",
                new[]
                {
                    new ENCResourceSymbolRef("WNDMIL12", "SOLD-2", "", "CHBLK")
                });

            // The A layer is filled only, the B layer outlined with SOLD-3.
            newMap.Add("WRECKS01",
                new[]
                {
                    new ENCResourceSymbolRef("WRECKS01-A", "", "CHGRD", ""),
                    new ENCResourceSymbolRef("WRECKS01-B", "SOLD-3", "", "CHGRD")
                });

            newMap.Add("WRECKS04",
                new[]
                {
                    new ENCResourceSymbolRef("WRECKS04", "SOLD-1", "", "CHBLK")
                });

            newMap.Add("WRECKS05",
                new[]
                {
                    new ENCResourceSymbolRef("WRECKS05-A", "DASH-WRECK", "DEPVS", "CHBLK"),
                    new ENCResourceSymbolRef("WRECKS05-B", "SOLD-1", "", "CHBLK")
                });
            #region Box symbols

            // Box symbols: the pieces stampSet places along stamped lines, each a single layer in
            // CHMGD, except FSHFAC02-STAMP, which uses CHGRD.
            newMap.Add("ACHARE51-TRI",
                new[]
                {
                    new ENCResourceSymbolRef("ACHARE51-TRI", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ACHRES51-SLASH",
                new[]
                {
                    new ENCResourceSymbolRef("ACHRES51-SLASH", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ACHRES51-TEE",
                new[]
                {
                    new ENCResourceSymbolRef("ACHRES51-TEE", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("CTNARE51-SYM",
                new[]
                {
                    new ENCResourceSymbolRef("CTNARE51-SYM", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("CTNARE51-TRI",
                new[]
                {
                    new ENCResourceSymbolRef("CTNARE51-TRI", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("CTYARE51-TRI",
                new[]
                {
                    new ENCResourceSymbolRef("CTYARE51-TRI", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ENTRES51-SYM",
                new[]
                {
                    new ENCResourceSymbolRef("ENTRES51-SYM", "SOLD-1", "", "CHMGD")
                });

            newMap.Add("ENTRES51-TEE",
                new[]
                {
                    new ENCResourceSymbolRef("ENTRES51-TEE", "SOLD-1", "", "CHMGD")
                });

            // Placed along FSHFAC02 lines by stampSet every 2.55 from an offset of 0.35.
            newMap.Add("FSHFAC02-STAMP",
                new[]
                {
                    new ENCResourceSymbolRef("FSHFAC02-STAMP", "SOLD-1", "", "CHGRD")
                });

            #endregion

            // Published only after every Add has succeeded.
            pointSymbolMap = newMap;
        }

        /// <summary>
        /// Loads the four shared resource sets that InitialiseThemes merges into every theme; it
        /// runs once, from the static constructor.
        /// </summary>
        private static void LoadResources()
        {
            ENCPatternFactory penFactory = new ENCPatternFactory();
            // Pens, Patterns-ENC and Patterns-AIO are each loaded with a fresh ENCPatternFactory;
            // Symbols uses ENCSymbolFactory.
            penResources = penFactory.Load("Pens");

            ENCSymbolFactory symbolFactory = new ENCSymbolFactory();
            // Source of the ENC.symbol paths read by CreateSymbolDrawing, CalculateBounds and
            // SymbolResource.
            symbolResources = symbolFactory.Load("Symbols");

            ENCPatternFactory encPatternFactory = new ENCPatternFactory();
            // Source of the ENC.pattern and ENC.penpattern tiles read by CreatePatternBrush.
            encPatternResources = encPatternFactory.Load("Patterns-ENC");

            ENCPatternFactory aioPatternFactory = new ENCPatternFactory();
            // Appended to each theme after the other three, so ResourceOrAlias consults it last
            // among the shared sets.
            aioPatternResources = aioPatternFactory.Load("Patterns-AIO");
        }

        /// <summary>
        /// Loads the six built-in themes, each keyed by its file name, and makes DayBrightTheme the
        /// first active theme.
        /// </summary>
        private static void LoadThemes()
        {
            Dictionary<string, ResourceDictionary> basicThemes = new Dictionary<string, ResourceDictionary>();

            // Each call adds one theme under its file name; a further theme needs one more call
            // before InitialiseThemes.
            LoadTheme(basicThemes, "DayBlackTheme");
            LoadTheme(basicThemes, "DayBrightTheme");
            LoadTheme(basicThemes, "DayWhiteTheme");
            LoadTheme(basicThemes, "DuskBlackTheme");
            LoadTheme(basicThemes, "NightBrightTheme");
            LoadTheme(basicThemes, "NightTheme");

            // The initial name must match one of the file names loaded above.
            InitialiseThemes(basicThemes, "DayBrightTheme");
        }

        /// <summary>
        /// Loads one theme file through a new ENCThemeFactory and stores it under the file name.
        /// Loading the same name twice keeps the later dictionary.
        /// </summary>
        private static void LoadTheme(Dictionary<string, ResourceDictionary> basicThemes, string fileName)
        {
            ENCThemeFactory factory = new ENCThemeFactory();
            var theme = factory.Load(fileName);
            // The indexer overwrites rather than throws on a repeated name.
            basicThemes[fileName] = theme;
        }

        /// <summary>
        /// Indexed by S52Table.S52Brush (minus the prefix)-Transparency.
        /// E.g. "CHGRF-25".
        /// </summary>
        private static void RethemeBrushes(ResourceDictionary resources)
        {
            // The old ThemedBrush objects are dropped, not updated: providers obtained earlier
            // keep the instance they were bound to, while new Brush calls get the entries built
            // below.
            encBrushes.Clear();
            // Walks every S52Brush member, so the table gets one opaque entry per enum name that
            // the theme can supply.
            foreach (S52Brush value in Enum.GetValues(typeof(S52Brush)))
            {
                try
                {
                    // Get the resource file name
                    string resource = "S52.brush." + value.ToString();

                    // Opaque entries use level 0, matching the key Brush builds for transparency
                    // 0.
                    string resourceKey = value.ToString() + "-0";

                    // TRNSP gets a synthesized transparent fill only when the theme has no
                    // S52.brush.TRNSP entry; either way the loop moves on to the next member.
                    if (string.Equals(resource, "S52.brush.TRNSP"))
                    {
                        // Null brush, not specified by Caris but used extensively
                        // Ok to replace if defined.
                        if (!resources.ContainsKey(resource))
                        {
                            // Fill style with a transparent colour, so filling with it leaves the
                            // area unchanged.
                            ThemedBrush nullBrush = new ThemedBrush(new SKPaint { Color = SKColors.Transparent, Style = SKPaintStyle.Fill });
                            encBrushes[resourceKey] = nullBrush;
                        }
                        continue;
                    }
                    else if (encBrushes.ContainsKey(resourceKey))
                    {
                        // A name already stored in this pass is kept, so the first enum member
                        // with that name wins.
                        continue;
                    }

                    // Looks up S52.brush.<name> in the theme; the ThemedBrush wraps the theme's
                    // own SKPaint instance rather than a copy.
                    ThemedBrush brush = new ThemedBrush(resources[resource] as SKPaint);
                    encBrushes[resourceKey] = brush;
                }
                catch (Exception e)
                {
                    // A failure for one brush is passed to ExceptionHandler and the loop
                    // continues, leaving that name without an entry, so Brush returns NullBrush
                    // for it.
                    Drasavo.Data.General.ExceptionHandler handler = new Drasavo.Data.General.ExceptionHandler(e);
                }
            }
        }

        /// <summary>
        /// Rebuilds every cached pen against the new theme, reusing each ThemedPen so PenProvider
        /// delegates handed out earlier pick up the change. It must run after RethemeBrushes,
        /// because CreatePen takes stroke colours from the brush table.
        /// </summary>
        private static void RethemePens(ResourceDictionary resources)
        {
            // CreatePen can add entries to penCache, since pattern pens request their tile pen
            // through GetPen; adding while enumerating the live key collection would throw, so the
            // keys are copied first.
            var cache = new List<string>(penCache.Keys);
            foreach (string penKey in cache)
            {
                ThemedPen currentPen = penCache[penKey];
                var keySplit = penKey.Split('=');
                string name = keySplit[0];
                // A 't' in the middle field marks a scaled pen; see GetPen for the key layout.
                bool scaled = (keySplit[1][0] == 't') ? true : false;
                string stroke = keySplit[2];
                // The old paint is disposed before its replacement is assigned.
                currentPen.Pen.Dispose();
                // SYM maps back to null, so pens built by ComplexPen are rebuilt the same way,
                // through penStrokeMap or as a pattern pen.
                currentPen.Pen = CreatePen(name, scaled, stroke == "SYM" ? null : stroke);
            }
        }

        /// <summary>
        /// Pattern paints are not rebuilt eagerly. Clearing the cache makes the next Pattern call
        /// record a new tile with the new theme's pens and brushes.
        /// </summary>
        private static void RethemePatterns(ResourceDictionary resources)
        {
            var cache = new List<string>(encPatternResources.Keys);
            foreach (string pattern in cache)
            {
            }
            // Providers returned earlier stay bound to the dropped ThemedBrush objects; new
            // Pattern calls build fresh entries.
            patternCache.Clear();
        }

        /// <summary>
        /// Re-records every cached symbol picture with the new theme and disposes each old picture
        /// only after its replacement is stored. Runs last because CreateSymbolDrawing uses the
        /// rebuilt brushes and pens.
        /// </summary>
        private static void RethemeDrawings(ResourceDictionary resources)
        {
            // Keys are copied, so the loop can write new pictures into symbolDrawingCache while
            // walking the names.
            var cache = new List<string>(symbolDrawingCache.Keys);
            foreach (string key in cache)
            {
                SKPicture symbol = symbolDrawingCache[key];
                var keySplit = key.Split('=');
                string name = keySplit[0];
                // SymbolAsDrawing wrote the key as name=rotation, so the second field parses back
                // to the whole-degree rotation, e.g. -45 from BOYCAN01=-45.
                int rotation = int.Parse(keySplit[1]);
                // The same key is reused, so callers of SymbolAsDrawing find the new picture under
                // their old key.
                symbolDrawingCache[key] = CreateSymbolDrawing(name, rotation);
                // Once disposed here, a picture a caller still holds from SymbolAsDrawing must not
                // be drawn again.
                symbol.Dispose();
            }
        }

        /// <summary>
        /// Runs each re-theme step in dependency order: brushes first, then pens that take colours
        /// from brushes, then patterns that use both, then symbol pictures that use all of them.
        /// </summary>
        private static void UpdateThemeDependent(ResourceDictionary resources)
        {
            // A theme without this key keeps the previous backlight level.
            if (resources.ContainsKey("S52.theme.backlight"))
            {
                // The cast unboxes the stored object, so it must hold a boxed int; a value of any
                // other type throws InvalidCastException.
                backlightLevel = (int)resources["S52.theme.backlight"];
            }
            // RethemeBrushes comes first because every later step reads the brush table.
            RethemeBrushes(resources);
            RethemePens(resources);
            RethemePatterns(resources);
            RethemeDrawings(resources);
        }

        /// <summary>
        /// Finds a key in the theme's merged dictionaries, in order, and returns the first match as
        /// T. If the match is some other type with a ResourceKey property, it is treated as an
        /// alias and its key is looked up in the theme and cast to T. Returns null when nothing
        /// matches or the alias does not resolve to a T.
        /// </summary>
        private static T ResourceOrAlias<T>(ResourceDictionary resources, string key) where T : class
        {
            object resource = null;

            // Go through each dictionary to account for 'late' resolution.
            for (int index = 0; index < resources.MergedDictionaries.Count; ++index)
            {
                // The first dictionary holding the key wins, and later ones are not searched; the
                // shared sets appended by InitialiseThemes come after any the theme merged itself.
                if (resources.MergedDictionaries[index].TryGetValue(key, out resource))
                {
                    break;
                }
            }

            // A key found nowhere, or stored with a null value, returns null.
            if (resource == null) return null;
            // The common case: the stored object already is a T.
            T target = resource as T;
            if (target != null)
            {
                return target;
            }

            // Alias detection uses reflection on the runtime type, so any object with a public
            // ResourceKey property counts, not one specific alias class.
            var resourceKey = resource.GetType().GetProperty("ResourceKey");
            if (resourceKey != null)
            {
                var lookupKey = resourceKey.GetValue(resource, null) as string;
                // The target is fetched with the theme's own indexer, not the merged-dictionary
                // search above, and only one level is followed: an alias pointing to another alias
                // fails the cast and gives null.
                return resources[lookupKey] as T;
            }

            // A found object that is neither a T nor carries a ResourceKey gives null.
            return null;
        }

        /// <summary>
        /// Mutable holder for a fill paint, so that BrushProvider delegates bound to GetBrush read
        /// whatever paint the holder has when invoked.
        /// </summary>
        public class ThemedBrush : IDisposable
        {
            private SKPaint brush;

            public ThemedBrush()
                : this(null)
            {
            }

            /// <summary>
            /// Keeps the given paint without copying it.
            /// </summary>
            public ThemedBrush(SKPaint brush)
            {
                this.brush = brush;
            }

            public SKPaint Brush
            {
                get { return brush; }
                set { brush = value; }
            }

            /// <summary>
            /// The method that BrushProvider delegates from Brush and Pattern are bound to.
            /// </summary>
            public SKPaint GetBrush()
            {
                return brush;
            }

            /// <summary>
            /// Disposes the shader and path effect before the paint itself, which covers pattern
            /// paints carrying a picture shader.
            /// </summary>
            public void Dispose()
            {
                if (brush.Shader != null)
                {
                    brush.Shader.Dispose();
                }
                if (brush.PathEffect != null)
                {
                    brush.PathEffect.Dispose();
                }
                brush.Dispose();
            }
        }

        /// <summary>
        /// Holder for a pen that RethemePens updates in place through the Pen setter; PenProvider
        /// delegates are bound to GetPen.
        /// </summary>
        public class ThemedPen : IDisposable
        {
            private SKPaint pen;
            private BrushProvider stroke = NullBrush;

            public ThemedPen()
                : this(null)
            {
            }

            /// <summary>
            /// Keeps the given paint without copying it; GetPen stores the paint returned by
            /// CreatePen here.
            /// </summary>
            public ThemedPen(SKPaint pen)
            {
                this.pen = pen;
            }

            public SKPaint Pen
            {
                get { return pen; }
                set { pen = value; }
            }

            /// <summary>
            /// Returns the current Pen each time, which is how a re-themed pen reaches providers
            /// obtained earlier.
            /// </summary>
            public SKPaint GetPen()
            {
                return pen;
            }

            /// <summary>
            /// Same order as ThemedBrush.Dispose: shader first, then path effect, then the paint.
            /// </summary>
            public void Dispose()
            {
                if (pen.Shader != null)
                {
                    pen.Shader.Dispose();
                }
                if (pen.PathEffect != null)
                {
                    pen.PathEffect.Dispose();
                }
                pen.Dispose();
            }
        }
    }
}
