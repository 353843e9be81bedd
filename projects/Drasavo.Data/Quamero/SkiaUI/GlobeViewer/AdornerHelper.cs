/*
 * Supplies shared paints, path geometry and drawing routines for overlays on a SkiaSharp globe
 * canvas: routes, waypoints, vessel outlines, heading and beam lines, and multi-line labels. Most
 * paints are built lazily from the BrushProvider and PenProvider delegates and cached in static
 * fields. ResetThemeBrushes clears those caches, so the next read rebuilds each paint for the new
 * theme. Geographic drawing follows one path: DenormaliseForDisplay shifts a position so a leg
 * across ±180 longitude stays continuous, the caller's longitude offset is added,
 * IGISView.GetPixelPoint turns the position into pixels, and the result is added to an SKPath. All
 * state is static, so the providers must be assigned before the first paint is read.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.Data.S52;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{

    public class AdornerHelper
    {

        /// <summary>
        /// Static value shared by every user of the class. It defaults to 25 and is stored as
        /// given, with no range check.
        /// </summary>
        public static double Proximity
        {
            get
            {
                return proximity;
            }
            set
            {
                proximity = value;
            }
        }

        private static double proximity = 25;

        #region SKPaint Shaders

        /// <summary>
        /// Delegates that produce themed paints. The pen getters call PenProvider without a null
        /// check. DangerBrush, AlarmBrush, the tracked-target brushes, WarnBrush and the
        /// safety-zone paints call BrushProvider the same way. Both delegates must therefore be
        /// assigned before those properties are first read.
        /// </summary>
        public static GetENCBrush BrushProvider { get; set; }
        public static GetENCPen PenProvider { get; set; }

        public static GetWayPointPresenter OnGetWayPointPresenter { get; set; }
        public static GetWayPointRotationPresenter GetWayPointRotationPresenter { get; set; }
        public static ApplyHeadUpRotation ApplyHeadUpRotation { get; set; }

        private static SkiaSharp.SKPaint linearGradientBrush = null;
        public static SkiaSharp.SKPaint LinearGradientBrush
        {
            get
            {
                // Built once on first read and then shared: a black-to-red gradient from (0,0) to
                // (100,100) that repeats beyond that span. ResetThemeBrushes does not clear it.
                if (linearGradientBrush == null)
                {
                    linearGradientBrush = new SKPaint
                    {
                        Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(100, 100), new SKColor[] { SKColors.Black, SKColors.Red }, SKShaderTileMode.Repeat)
                    };
                }
                return linearGradientBrush;
            }

        }
        private static SkiaSharp.SKPaint transparentBackgroundBrush = null;
        public static SkiaSharp.SKPaint TransparentBackgroundBrush
        {
            get
            {
                if (transparentBackgroundBrush == null)
                {
                    // Alpha 0x4C is 76 of 255, about 30 % opacity. This paint is cached like the
                    // gradient and is untouched by theme resets.
                    transparentBackgroundBrush = new SKPaint
                    {
                        Color = SKColors.Transparent.WithAlpha(0x4C),
                    };
                }
                return transparentBackgroundBrush;
            }

        }

        #endregion SKPaint Shaders



        #region SKPaint Styles

        /// <summary>
        /// Gets the route pen.
        /// </summary>
        /// <value>The route pen.</value>

        private static SkiaSharp.SKPaint routePen = null;
        public static SkiaSharp.SKPaint RoutePen
        {
            get
            {
                // Cached "DASH-3" NODTA_g pen. ResetThemeBrushes clears it, and the next read asks
                // PenProvider again. GCRoutePen returns this same instance.
                if (routePen == null)
                {
                    routePen = PenProvider.Invoke("DASH-3", S52Brush.NODTA_g);
                }
                return routePen;
            }
        }

        private static SkiaSharp.SKPaint routePenUnvalidated = null;
        public static SkiaSharp.SKPaint RoutePenUnvalidated
        {
            get
            {
                // Unlike the other pens, this getter asks PenProvider for a new paint on every
                // read and overwrites the field. Each caller gets a fresh instance, and the field
                // holds only the latest one.
                routePenUnvalidated = PenProvider.Invoke("DASH-3", S52Brush.NODTA);
                return routePenUnvalidated;
            }
        }


        /// <summary>
        /// Gets the alternative route pen.
        /// </summary>
        /// <value>The alternative route pen.</value>
        private static SkiaSharp.SKPaint alternativeRoutePen = null;
        public static SkiaSharp.SKPaint AlternativeRoutePen
        {
            get
            {
                if (alternativeRoutePen == null)
                {
                    // Cached like RoutePen, but with the "DASH-1" style and NODTA instead of
                    // NODTA_g.
                    alternativeRoutePen = PenProvider.Invoke("DASH-1", S52Brush.NODTA);
                }

                return alternativeRoutePen;
            }
        }
        private static SKPaint wheelOverPen = null;

        /// <summary>
        /// Course Changing Wheel Over highlight
        /// </summary>
        public static SkiaSharp.SKPaint WheelOverPen
        {
            get
            {
                if (wheelOverPen == null)
                {
                    // Copies RouteBrush's colour at first read, so RouteBrush must be non-null
                    // then, which needs BrushProvider to be set. ResetThemeBrushes does not clear
                    // this field. The colour stays as first read unless the setter replaces the
                    // paint.
                    wheelOverPen = new SkiaSharp.SKPaint()
                    {
                        Color = RouteBrush.Color,
                        StrokeWidth = 0.7f,
                        IsStroke = true
                    };
                }
                return wheelOverPen;
            }
            set
            {
                wheelOverPen = value;
            }
        }

        #endregion SKPaint Styles


        /// <summary>
        /// Radius, in canvas units, of the filled disc drawn by PlotWayPoint.
        /// </summary>
        public static double WayPtRadius = 8;

        public static int ThineLine = 1;

        public static int ThickLine = 2;

        public static int TextOffset = 16;


        #region drawing helpers

        /// <summary>
        /// The new theme name is not used; any theme change just drops the cached paints.
        /// </summary>
        public static void MapViewTheme_ActiveThemeChanged(string newTheme)
        {
            ResetThemeBrushes();
        }

        /// <summary>
        /// Resets the brushes.
        /// </summary>
        public static void ResetThemeBrushes()
        {
            // Only the references are cleared; the old paints are not disposed here. Each property
            // rebuilds its paint from the providers on its next read. WheelOverPen, TextOutlinePen
            // and the two shader paints are not in this list and keep their current values.
            textBrush = null;
            routeBrush = null;
            alternativeRouteBrush = null;

            routePen = null;
            routePenUnvalidated = null;
            alternativeRoutePen = null;

            highlightedBrush = null;

            ownShipPen = null;
            dangerPen = null;
            aisPen = null;
            aisActivePen = null;
            aisHeadingPen = null;
            ownShipHeadingPen = null;

            dangerBrush = null;

            safetyZoneBrush = null;
            safetyZonePen = null;
            warningInnerPen = null;
            warningOuterPen = null;
            alarmBrush = null;
            alarmPen = null;

        }

        public static void SafeDispose(SKPaint sKPaint)
        {
            if (sKPaint != null)
            {
                // The path effect is disposed before the paint, so any effect attached to the
                // paint is released too. Callers that still hold this paint must stop using it
                // afterwards.
                if (sKPaint.PathEffect != null)
                {
                    sKPaint.PathEffect.Dispose();
                }

                sKPaint.Dispose();
                sKPaint = null;

            }
        }

        /// <summary>
        /// RLDestination takes the bearing before the distance, so the arguments are swapped
        /// relative to this method's (nm, bearing) order. Only the resulting point is returned;
        /// GeogOffsetBy below returns the full GeogPosition instead.
        /// </summary>
        public static GPoint OffsetBy(GeogPosition basePt, double nm, double bearing)
        {
            return GeogPosition.RLDestination(basePt, bearing, nm).Point;
        }
        
        public static GeogPosition GeogOffsetBy(GeogPosition basePt, double nm, double bearing)
        {
            return GeogPosition.RLDestination(basePt, bearing, nm);
        }

        /// <summary>
        /// On the map theme change.
        /// </summary>
        public static Action<string> OnThemeChange { get; set; }

        /// <summary>
        /// Gets the brush for TextBrush Style.
        /// </summary>
        /// <value>The TextBrush.</value>
        private static SkiaSharp.SKPaint textBrush = null;
        public static SkiaSharp.SKPaint TextBrush
        {
            get
            {

                // Returns null rather than calling a missing provider. PlotPointText passes this
                // result straight to DrawText.
                if (textBrush == null && BrushProvider != null) // BrushProvider must not be null
                {
                    textBrush = BrushProvider.Invoke(S52Brush.CURST_g.ToString(), 0);
                }

                return textBrush;

            }
        }

        /// <summary>
        /// Additional for own ship heading vector
        /// </summary>
        public static SKPaint ownShipPen = null;

        /// <summary>
        /// Additional for own ship heading vector
        /// </summary>
        public static SKPaint ownShipHeadingPen = null;

        public static SKPaint dangerPen = null;

        public static SkiaSharp.SKPaint OwnShipPen
        {
            get
            {
                if (ownShipPen == null)
                {
                    // Cached "SOLD-2" SHIPS pen, kept until the next theme reset. The field is
                    // public, so outside code can also replace or clear it.
                    ownShipPen = PenProvider.Invoke("SOLD-2", S52Brush.SHIPS);
                }
                return ownShipPen;
            }
        }

        public static SkiaSharp.SKPaint OwnShipHeadingPen
        {
            get
            {
                if (ownShipHeadingPen == null)
                {
                    // Thinner "SOLD-1" pen in the same SHIPS colour, cached the same way.
                    ownShipHeadingPen = PenProvider.Invoke("SOLD-1", S52Brush.SHIPS);
                }
                return ownShipHeadingPen;
            }
        }

        public static SkiaSharp.SKPaint DangerPen
        {
            get
            {
                if (dangerPen == null)
                {
                    // Cached "SOLD-1" DNGHL pen. Its public field is cleared by ResetThemeBrushes
                    // like the others.
                    dangerPen = PenProvider.Invoke("SOLD-1", S52Brush.DNGHL);
                }
                return dangerPen;
            }
        }

        /// <summary>
        /// Gets the brush for RouteBrush Style.
        /// </summary>
        /// <value>The routeBrush.</value>

        private static SkiaSharp.SKPaint routeBrush = null;
        public static SkiaSharp.SKPaint RouteBrush
        {
            get
            {

                // Returns the cached brush, or null while BrushProvider is unset. A null result is
                // not cached, so each later read tries the provider again until it yields a paint.
                if (routeBrush != null || BrushProvider == null)
                {
                    return routeBrush;
                }

                routeBrush = BrushProvider.Invoke(S52Brush.NODTA_g.ToString(), 0);

                return routeBrush;

            }
        }

        /// <summary>
        /// Gets the brush for AlternativeRouteBrush Style.
        /// </summary>
        /// <value>The alternativeRouteBrush.</value>

        private static SkiaSharp.SKPaint alternativeRouteBrush = null;
        public static SkiaSharp.SKPaint AlternativeRouteBrush
        {
            get
            {

                // Same pattern as RouteBrush, using NODTA instead of NODTA_g.
                if (alternativeRouteBrush != null || BrushProvider == null)
                {
                    return alternativeRouteBrush;
                }

                alternativeRouteBrush = BrushProvider.Invoke(S52Brush.NODTA.ToString(), 0);

                return alternativeRouteBrush;

            }
        }

        /// <summary>
        /// Gets the brush for DangerBrush Style.
        /// </summary>
        /// <value>The dangerBrush.</value>
        private static SkiaSharp.SKPaint dangerBrush = null;
        public static SkiaSharp.SKPaint DangerBrush
        {
            get
            {

                // Unlike RouteBrush, there is no BrushProvider check here; the provider is called
                // directly once the cache is empty.
                if (dangerBrush != null)
                {
                    return dangerBrush;
                }

                dangerBrush = BrushProvider.Invoke(S52Brush.DNGHL.ToString(), 0);

                return dangerBrush;

            }
        }

        /// <summary>
        /// Gets the SKPaint for AlarmBrush Style.
        /// </summary>
        /// <value>The AlarmBrush.</value>
        private static SkiaSharp.SKPaint alarmBrush = null;
        public static SkiaSharp.SKPaint AlarmBrush
        {
            get
            {

                if (alarmBrush != null)
                {
                    return alarmBrush;
                }

                // Cached until the next theme reset. AlarmPen pairs with it, using the same CHBRD
                // colour as a "SOLD-3" pen.
                alarmBrush = BrushProvider.Invoke(S52Brush.CHBRD.ToString(), 80);

                return alarmBrush;

            }
        }

        /// <summary>
        /// Gets the SKPaint for AlarmPen Style.
        /// </summary>
        /// <value>The AlarmPen.</value>
        private static SkiaSharp.SKPaint alarmPen = null;
        public static SkiaSharp.SKPaint AlarmPen
        {
            get
            {

                if (alarmPen != null)
                {
                    return alarmPen;
                }

                alarmPen = PenProvider.Invoke("SOLD-3", S52Brush.CHBRD);

                return alarmPen;

            }
        }

        /// <summary>
        /// Gets HighlightedBrush for HighlightedBrush Style.
        /// </summary>
        /// <value>The HighlightedBrush.</value>
        private static SkiaSharp.SKPaint highlightedBrush = null;
        public static SkiaSharp.SKPaint HighlightedBrush
        {
            get
            {
                return highlightedBrush;
            }
        }

        /// <summary>
        /// Visualises user selected AIS and ARPA Track Following.
        /// Gets the TrackedAISTargetBrush for TrackedAISTargetBrush Style Selected.
        /// </summary>
        /// <value>The Track Following Selected Target Visual Style.</value>
        public static SKPaint TrackedAISTargetBrush
        {
            // Not cached: each read asks BrushProvider for a new CHGRD paint.
            // TrackedARPATargetBrush below builds an identical paint the same way.
            get
            {
                // S-52 Style         
                return BrushProvider.Invoke(S52Brush.CHGRD.ToString(), 0);

            }
        }

        public static SKPaint TrackedARPATargetBrush
        {
            get
            {
                // S-52 Style
                return BrushProvider.Invoke(S52Brush.CHGRD.ToString(), 0);

            }
        }

        public static SKPaint WarnBrush
        {
            get
            {
                // Not cached either: each read returns a fresh CHYLW paint from BrushProvider.
                return BrushProvider.Invoke(S52Brush.CHYLW.ToString(), 0);
            }
        }

        /// <summary>
        /// Gets the Safety Zone brush.
        /// </summary>
        /// <value>The SafetyZoneBrush.</value>

        private static SkiaSharp.SKPaint safetyZoneBrush = null;
        public static SkiaSharp.SKPaint SafetyZoneBrush
        {
            get
            {

                // CHYLW brush cached until ResetThemeBrushes clears it.
                if (safetyZoneBrush == null)
                {
                    safetyZoneBrush = BrushProvider.Invoke(S52Brush.CHYLW.ToString(), 80);
                }
                return safetyZoneBrush;
            }
        }

        private static SkiaSharp.SKPaint safetyZonePen = null;
        public static SkiaSharp.SKPaint SafetyZonePen
        {
            get
            {

                if (safetyZonePen == null)
                {
                    // Clone makes a separate copy, so the stroke width and stroke style set below
                    // change only this pen. The paint BrushProvider returned is left as it was.
                    safetyZonePen = BrushProvider.Invoke(S52Brush.CHYLW.ToString(), 40).Clone();
                    safetyZonePen.StrokeWidth = 1f;
                    safetyZonePen.IsStroke = true;
                }
                return safetyZonePen;
            }
        }

        private static SkiaSharp.SKPaint warningOuterPen = null;
        public static SkiaSharp.SKPaint WarningOuterPen
        {
            get
            {
                if (warningOuterPen == null)
                {
                    // Cached "SOLD-6" SHIPS pen. WarningInnerPen below is the matching "SOLD-3"
                    // CHYLW pen, and both are cleared together by ResetThemeBrushes.
                    warningOuterPen = PenProvider.Invoke("SOLD-6", S52Brush.SHIPS);
                }
                return warningOuterPen;
            }
        }

        private static SkiaSharp.SKPaint warningInnerPen = null;
        public static SkiaSharp.SKPaint WarningInnerPen
        {
            get
            {
                if (warningInnerPen == null)
                {
                    warningInnerPen = PenProvider.Invoke("SOLD-3", S52Brush.CHYLW);
                }
                return warningInnerPen;
            }
        }


        /// <summary>
        /// Gets the AIS pen.
        /// </summary>
        /// <value>The AIS pen.</value>

        public static SkiaSharp.SKPaint aisPen = null;
        public static SkiaSharp.SKPaint AisPen
        {
            get
            {

                if (aisPen == null)
                {
                    // AisPen and AisActivePen request the same style and colour but are cached in
                    // separate public fields, so either can be replaced on its own.
                    aisPen = PenProvider.Invoke("SOLD-2", S52Brush.CHGRD);

                }
                return aisPen;
            }
        }

        public static SkiaSharp.SKPaint aisActivePen = null;
        public static SkiaSharp.SKPaint AisActivePen
        {
            get
            {

                if (aisActivePen == null)
                {
                    aisActivePen = PenProvider.Invoke("SOLD-2", S52Brush.CHGRD);
                }
                return aisActivePen;
            }
        }

        public static SkiaSharp.SKPaint aisHeadingPen = null;
        public static SkiaSharp.SKPaint AisHeadingPen
        {
            get
            {

                if (aisHeadingPen == null)
                {
                    aisHeadingPen = PenProvider.Invoke("SOLD-1", S52Brush.CHGRD);
                }
                return aisHeadingPen;
            }
        }

        public static SkiaSharp.SKPaint GCRoutePen
        {
            get
            {

                // Returns the RoutePen instance itself, so any change made to one shows in both.
                return RoutePen;
            }
        }


        private static SkiaSharp.SKPaint penThin = null;
        public static SkiaSharp.SKPaint TextOutlinePen
        {
            get
            {
                if (penThin == null)
                {
                    // Thin black stroke built once. It is not part of the theme reset.
                    penThin = new SKPaint
                    {
                        Color = SKColors.Black,
                        StrokeWidth = 0.7f,
                        IsStroke = true
                    };
                }

                return penThin;
            }
        }

        /// <summary>
        /// Gets the formatted text.
        /// </summary>
        /// <returns>The formatted text.</returns>
        /// <param name="testString">Test string.</param>
        /// <param name="fontSize">Font size.</param>
        /// <param name="fontType">Font family.</param>
        public static SKTextBlob GetFormattedText(string testString, int fontSize, string fontType = "Arial")
        {

            SKTextBlob sKTextBlob = null;

            // Null or empty text returns null. Otherwise the text is trimmed and shaped with a
            // bold typeface of the given family, and the font is disposed once the blob exists.
            // The caller owns the returned blob; PlotPointText disposes it after drawing.
            if (!string.IsNullOrEmpty(testString))
            {
                using (SKFont sKFont = new SKFont
                {
                    Typeface = SKTypeface.FromFamilyName(fontType, SKFontStyle.Bold),
                    Size = fontSize
                })
                {
                    sKTextBlob = SKTextBlob.Create(testString.Trim(), sKFont, default);
                }
            }
            else
                return sKTextBlob;

            return sKTextBlob;
        }
        /// <summary>
        /// Gets the typeface.
        /// </summary>
        /// <returns>The typeface.</returns>
        /// <param name="fontFamily">Font family.</param>
        public static SKTypeface GetSKTypeface(string fontFamily = "Arial")
        {
            // Uses the regular style, unlike the bold face used by GetFormattedText and DrawText.
            // The caller owns the returned typeface.
            return SKTypeface.FromFamilyName(fontFamily);
        }

        /// <summary>
        /// Builds a new path on every read, so each caller owns the path it gets and is responsible
        /// for disposing it.
        /// </summary>
        public static SKPath CourseArrowGeometry
        {
            get
            {


                SKPath courseArrowGeometry;
                float shadowOffsetX = 15f;
                float shadowOffsetY = 25f;

                SKSize size;
                size = new SKSize(shadowOffsetX, shadowOffsetY);
                SKRect rect;
                rect = new SKRect();
                rect.Size = size;
                courseArrowGeometry = null;

                if (courseArrowGeometry == null)
                {
                    courseArrowGeometry = new SKPath();
                    courseArrowGeometry.ArcTo(new SKPoint(), new SKPoint(7, 20), 10);
                    courseArrowGeometry.LineTo(new SKPoint(-7f, 20f));

                }

                return courseArrowGeometry;
            }
        }

        public static SKPath PositionLineArrowGeometry
        {
            get
            {
                // Returns a new path on every read, made of two open strokes that start at the
                // origin. PlotPositionLineArrow moves that origin onto the waypoint.
                SKPath positionLineArrowGeometry = new SKPath();

                positionLineArrowGeometry.MoveTo(0, 0);
                positionLineArrowGeometry.LineTo(10, -30);

                positionLineArrowGeometry.MoveTo(0, 0);
                positionLineArrowGeometry.LineTo(-10, -35);


                return positionLineArrowGeometry;
            }
        }

        public static void PlotPointText(SKCanvas drawingContext, SKTextBlob formattedText, SKPoint pt, double dx = 0, double dy = 0)
        {

            // A null blob draws nothing. Otherwise the blob is disposed after drawing, so a blob
            // passed here must not be used again.
            if (formattedText != null)
            {
                using (formattedText)
                    drawingContext.DrawText(formattedText, pt.X + (float)dx, pt.Y + (float)dy, TextBrush);
            }
        }

        /// <summary>
        /// Draws the way point.
        /// </summary>
        /// <param name="drawingContext">Drawing context.</param>
        /// <param name="wp">Wp.</param>

        public static void PlotWayPoint(SKCanvas drawingContext, SKPoint wp)
        {

            // A new paint is made for each call and disposed afterwards. It draws a filled,
            // anti-aliased orange-red disc of radius WayPtRadius centred on wp.
            using (SKPaint sKPaint = new SKPaint())
            {
                sKPaint.Color = SKColors.OrangeRed;
                sKPaint.IsStroke = false;
                sKPaint.IsAntialias = true;
                drawingContext.DrawCircle(wp, (float)AdornerHelper.WayPtRadius, sKPaint);
            }
        }

        public static bool PlotPositionLineArrow(SKCanvas drawingContext, SKPaint pen,
            SKPoint wp, double course)
        {

            bool rs = false;

            // The getter returns a fresh path, which this using disposes. The copy pg is the one
            // that gets transformed and drawn.
            using (SKPath spgm = AdornerHelper.PositionLineArrowGeometry)
            {
                using (SKPath pg = new SKPath(spgm))
                {

                    SKMatrix translate = SKMatrix.CreateTranslation(wp.X, wp.Y);
                    SKMatrix rotate = SKMatrix.CreateRotationDegrees((float)course);
                    // PostConcat applies rotate first and translate second, so the arrow turns
                    // about its tip at the origin and then moves to wp. Reversing the order would
                    // swing the arrow around the canvas origin. For course 90, (10,-30) rotates to
                    // (30,10) before being shifted by wp.
                    var m = rotate.PostConcat(translate);
                    pg.Transform(m);

                    drawingContext.DrawPath(pg, pen);

                    return rs;

                }

            }
        }

        /// <summary>
        /// Add the Great Circle route line segment
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="path"></param>
        /// <param name="gisview"></param>
        /// <param name="pixelBounds"></param>
        /// <param name="longOffset"></param>
        public static void AddRouteLineSegment(GPoint pt1, GPoint pt2, SKPath path,
            IGISView gisview, SKRect pixelBounds, double longOffset)
        {
            // A null view adds nothing to the path.
            if (gisview == null)
            {
                return;
            }

            Vector2 pp1;
            Vector2 pp2;
            // Only the end point is denormalised, relative to pt1. The shared longitude offset is
            // then added to both ends.
            GPoint toPt = DenormaliseForDisplay(pt1, pt2);

            GPoint fromMappt1 = pt1.Clone(longOffset, 0);
            GPoint toMappt1 = toPt.Clone(longOffset, 0);

            pp1 = gisview.GetPixelPoint(fromMappt1);
            pp2 = gisview.GetPixelPoint(toMappt1);

            GPoint xp;
            GPoint yp;

            xp = new GPoint(pp1.X, pp1.Y);
            yp = new GPoint(pp2.X, pp2.Y);

            // The pixel segment is clipped to pixelBounds, and a null result means it lies wholly
            // outside, so nothing is added. Each kept segment starts with its own MoveTo.
            // Consecutive calls therefore add separate pieces rather than one joined polyline.
            var scl = new LHRectClipper(pixelBounds.Left, pixelBounds.Top,
                pixelBounds.Right, pixelBounds.Bottom);

            var cliped = scl.Clip(xp, yp);

            if (cliped != null)
            {
                path.MoveTo((float)cliped.Value.Item1.x, (float)cliped.Value.Item1.y);
                path.LineTo((float)cliped.Value.Item2.x, (float)cliped.Value.Item2.y);
            }
        }


        public static void PlotLine(SKCanvas canvas, SKPaint pen, SKPoint pt1, SKPoint pt2)
        {

            using (SKPath path = new SKPath())
            {
                path.MoveTo(pt1.X, pt1.Y);
                path.LineTo(pt2.X, pt2.Y);

                canvas.DrawPath(path, pen);
            }
        }

        /// <summary>
        /// Draws the same straight line as PlotLine, but as a path with extra vertices every
        /// segmentLength. The path is disposed after drawing.
        /// </summary>
        public static void PlotLongLine(SKCanvas canvas, SKPaint pen, SKPoint pt1, SKPoint pt2, float segmentLength)
        {

            using (SKPath path = new SKPath())
            {
                CreateLongLinePath(path, pt1, pt2, segmentLength);

                canvas.DrawPath(path, pen);
            }
        }

        // create a path in seg mentLength length segments 
        public static void CreateLongLinePath(SKPath path, SKPoint pt1, SKPoint pt2, float segmentLength)
        {
            // Adds vertices every segmentLength along the straight line from pt1, then ends
            // exactly at pt2. For pt1 (0,0), pt2 (1500,0) and 600: distance 1500 and segs 2, so
            // the loop adds (600,0) only and the line ends at (1500,0). Equal points give segs 0,
            // and only the final LineTo runs. The leading MoveTo keeps this from joining whatever
            // the path already holds.
            path.MoveTo(pt1);

            SKPoint unitVec = SKPoint.Normalize(pt2 - pt1);
            float distance = SKPoint.Distance(pt1, pt2);
            int segs = (int)Math.Floor(distance / segmentLength);

            for (int i = 1; i < segs; i++)
            {
                SKPoint tovec = new SKPoint(pt1.X + i * segmentLength * unitVec.X, pt1.Y + i * segmentLength * unitVec.Y);
                path.LineTo(tovec);
            }
            path.LineTo(pt2);
        }

        public static bool PlotVesselScaledOutline(SKCanvas drawingContext,
            double longOffset,
            double lengthm, double breadthm, IFix fix, double heading, IGISView gisView, SKPaint pen)
        {

            // scaling to sm
            double widthnm = breadthm / GeogPosition.METERSinNAUTICALMILE;
            double lengthnm = lengthm / GeogPosition.METERSinNAUTICALMILE;

            // widthnm and lengthnm are the ship's beam and length in nautical miles. pixwidth
            // compares the beam with the view scale: 30 m at ViewScale 10000 gives 3 and is drawn,
            // while 30 m at 20000 gives 1.5, so nothing is drawn and false is returned.
            double pixwidth = breadthm * 1000 /*sm*/ / gisView.ViewScale;

            // threshold to make sure we've got at least 3 pixels
            if (pixwidth >= 3)
            {
                // convert fix to point geog position
                GeogPosition gp = new GeogPosition(fix.GeogPosition);

                //compute x offset GPoints for Port and Starboard
                GPoint xPortGP = OffsetBy(gp, (widthnm / 2), 270);
                // The outline is built north-up. Port and starboard points sit half a beam west
                // and east of the fix. The shoulder points lie lengthnm minus half a beam north,
                // shifted by those same longitude differences, and the nose point is a full
                // lengthnm north. The heading rotation below then turns the whole shape.
                GPoint union = OffsetBy(gp, (lengthnm - (widthnm / 2)), 0);
                GPoint unionPort = union.Clone(xPortGP.x - gp.Point.x, 0);

                GPoint xStbdGP = OffsetBy(gp, (widthnm / 2), 90);
                GPoint unionStbd = union.Clone(xStbdGP.x - gp.Point.x, 0);

                GPoint relGPOffset;

                using (SKPath path = new SKPath())
                {
                    // bow
                    GPoint glGPOffset = gp.Point.Clone(longOffset, 0);

                    // The fix, with the longitude offset added, is the first pixel of the path and
                    // the pivot for the heading rotation.
                    SKPoint sBow = PointAdapter.Convert(gisView.GetPixelPoint(glGPOffset));

                    path.MoveTo(sBow);


                    // +longoffset needed if display is being driven by orientation
                    relGPOffset = DenormaliseForDisplay(gp.Point, xPortGP, longOffset);
                    SKPoint sPort = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));
                    path.LineTo(sPort);

                    // Each corner is denormalised against the fix, so a ship that straddles ±180
                    // longitude still draws as one shape.
                    relGPOffset = DenormaliseForDisplay(gp.Point, unionPort, longOffset);
                    SKPoint sUnionPort = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));
                    path.LineTo(sUnionPort);

                    double nsOffset = lengthnm;
                    GPoint unionNose = OffsetBy(gp, nsOffset, 0);

                    relGPOffset = DenormaliseForDisplay(gp.Point, unionNose, longOffset);
                    SKPoint sUnion = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));
                    path.LineTo(sUnion);

                    // +longoffset needed if display is being driven by orientation
                    relGPOffset = DenormaliseForDisplay(gp.Point, unionStbd, longOffset);
                    SKPoint sUnionStbd = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));
                    path.LineTo(sUnionStbd);

                    // +longoffset needed if display is being driven by orientation
                    relGPOffset = DenormaliseForDisplay(gp.Point, xStbdGP, longOffset);
                    SKPoint sStbd = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));
                    path.LineTo(sStbd);

                    // The rotation is applied around the fix's pixel point sBow. The outline
                    // points are already in pixels, so the rotation pivots on sBow.
                    var matrix = SKMatrix.CreateRotationDegrees((float)heading, sBow.X, sBow.Y);

                    path.Transform(matrix);

                    drawingContext.DrawPath(path, pen);
                }
                // True means the outline was drawn. False means it would be under 3 pixels wide,
                // so nothing was drawn.
                return true;
            }
            return false;
        }

        public static GPoint PlotVesselHeading(SKCanvas drawingContext,
            double longOffset,
            double lengthm, double breadthm, IFix fix, double heading, IGISView gisView, SKPaint pen)
        {
            double side;
            side = lengthm / GeogPosition.METERSinNAUTICALMILE;
            // The heading line's length depends only on the view: ViewScale × 0.05/1000 nautical
            // miles, for example 5 nm at ViewScale 100000.
            side = (0.05 / 1000) * gisView.ViewScale;

            GeogPosition fgp = fix.GeogPosition;

            GPoint tail = GeogPosition.RLDestination(fgp, heading, side).Point;

            // The line is drawn only at ViewScale 125000 or below, but the tail position is
            // returned in every case.
            if (gisView.ViewScale <= 125000)
            {

                // +longoffset needed if display is being driven by orientation

                using (SKPath path = new SKPath())
                {
                    GPoint fOffset = fgp.Point.Clone(longOffset, 0);
                    SKPoint sBow = PointAdapter.Convert(gisView.GetPixelPoint(fOffset));

                    path.MoveTo(sBow);

                    GPoint relGPOffset;

                    relGPOffset = DenormaliseForDisplay(fgp.Point, tail, longOffset);
                    SKPoint sHead = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));
                    path.LineTo(sHead);

                    drawingContext.DrawPath(path, pen);
                }

            }

            return tail;
        }

        public static void PlotVesselBeamLine(
            SKCanvas drawingContext,
            double longOffset,
            double lengthm, double breadthm, IFix fix, double heading, IGISView gisView, SKPaint pen)
        {

            double side;
            side = breadthm / GeogPosition.METERSinNAUTICALMILE;
            // Each half of the beam line is ViewScale × 0.01/1000 nautical miles long, for example
            // 1 nm either side of the fix at ViewScale 100000.
            side = (0.01 / 1000) * gisView.ViewScale;

            // convert fix to point geog position
            GeogPosition gp = fix.GeogPosition;

            GPoint asGPOffset = gp.Point.Clone(longOffset, 0);

            SKPoint aSKPoint = PointAdapter.Convert(gisView.GetPixelPoint(asGPOffset));
            double rot;

            GPoint relGPOffset;

            // Bearing 90° to port, kept positive: heading 30 gives 300, and heading 90 gives 360
            // rather than 0, which is the same direction.
            rot = heading - 90 > 0 ? heading - 90 : heading - 90 + 360;
            GeogPosition pgp = GeogPosition.RLDestination(gp, rot, side);
            relGPOffset = DenormaliseForDisplay(gp.Point, pgp.Point, longOffset);
            SKPoint rPt = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));

            // Bearing 90° to starboard, wrapped past 360: heading 300 gives 30, and heading 30
            // gives 120.
            rot = heading + 90 > 360 ? heading + 90 - 360 : heading + 90;
            GeogPosition sgp = GeogPosition.RLDestination(gp, rot, side);
            relGPOffset = DenormaliseForDisplay(gp.Point, sgp.Point, longOffset);
            SKPoint lPt = PointAdapter.Convert(gisView.GetPixelPoint(relGPOffset));

            // The line runs from the port point to the starboard point through the fix, at right
            // angles to the heading and 2 × side long.
            drawingContext.DrawLine(rPt, lPt, pen);

            return;
        }

        /// <summary>
        /// Euclidean distance in pixels; (0,0) to (3,4) gives 5.
        /// </summary>
        public static double DistanceBetween(SKPoint pt1, SKPoint pt2)
        {
            double side1;
            double side2;
            side1 = Math.Abs(pt2.X - pt1.X);
            side2 = Math.Abs(pt2.Y - pt1.Y);
            return Math.Sqrt((side1 * side1) + (side2 * side2));
        }

        // displace wp by 20 along the course, reversed for southerly courses
        public static SKPoint CalcTextPoint(SKPoint wp, double course)
        {
            double dist = 20;
            double dx = 0;
            double dy = 0;

            // Courses on the northern half use the course vector as it is, and the others negate
            // it. That keeps dx from going negative beyond rounding, so the label lands right of
            // wp, or straight above or below at 90 and 270. Course 0 gives (+20, 0). Course 180
            // also gives (+20, 0), because of the negation.
            if (course > 270 || course < 90)
            {
                dx = Math.Cos(GeogPosition.AngleAsRadian(course)) * dist;
                dy = Math.Sin(GeogPosition.AngleAsRadian(course)) * dist;
            }
            else
            {
                dx = -Math.Cos(GeogPosition.AngleAsRadian(course)) * dist;
                dy = -Math.Sin(GeogPosition.AngleAsRadian(course)) * dist;
            }

            SKMatrix translate = SKMatrix.CreateTranslation((float)dx, (float)dy);
            return translate.MapPoint(wp);
        }

        /// <summary>
        /// Returns the point radius pixels from p2 toward p1. For p1 (100,0), p2 (0,0) and radius
        /// 25: dist is 100, radscale 0.25, and the result is (25,0). A radius larger than dist
        /// lands beyond p1 on the same line.
        /// </summary>
        public static SKPoint CalcWheelOverPoint(SKPoint p1, SKPoint p2, double radius)
        {

            double dx = p1.X - p2.X;
            double dy = p1.Y - p2.Y;

            double dist = Math.Sqrt((dx * dx) + (dy * dy));

            double radscale = radius / dist;

            double dxr = dx * radscale;
            double dyr = dy * radscale;

            SKMatrix translate = SKMatrix.CreateTranslation((float)dxr, (float)dyr);
            return translate.MapPoint(p2);
        }


        public static int OverlayTextSize { get; set; }
        public static int OverlayTextFontSize
        {
            get
            {
                int baseSize = 10;
                int fontSize = 12 + 10;

                // 0 gives 20, 1 gives 22 and 2 gives 24. Any other value falls back to 22, the
                // same as the starting value.
                switch (OverlayTextSize)
                {
                    case 0: //Small
                        fontSize = 10 + baseSize;
                        break;

                    case 1: //Medium
                        fontSize = 12 + baseSize;
                        break;

                    case 2: //Large
                        fontSize = 14 + baseSize;
                        break;

                    default:
                        fontSize = 12 + baseSize;
                        break;
                }

                return fontSize;
            }
        }



        #region adjustedToDateline


        // draw route line section path - adjust longitude to datline when crossing
        public static GPoint DenormaliseForDisplay(GPoint fromWpt, GPoint toWpt, double offset = 0d)
        {
            GPoint ahead = toWpt.Clone(0.0d, 0.0d);

            // A gap over 180° means the short way crosses ±180, so toWpt is moved by a full turn
            // onto fromWpt's side. fromWpt at 170 and toWpt at -175 differ by 345, so toWpt
            // becomes 185. fromWpt at -170 and toWpt at 175 gives -185. The offset is added last
            // and only to the result; fromWpt is not changed.
            if (Math.Abs(fromWpt.x - toWpt.x) > 180)
            {
                if (fromWpt.x > 0)
                {
                    ahead = toWpt.Clone(360.0d, 0.0d);
                }
                else
                {
                    ahead = toWpt.Clone(-360.0d, 0.0d);
                }
            }

            ahead = ahead.Clone(offset, 0);

            return ahead;

        }

        /// <summary>
        /// Plots the line.
        /// </summary>
        /// <returns>The line.</returns>
        /// <param name="gisView">Gis view.</param>
        /// <param name="canvas">Drawing context.</param>
        /// <param name="line">Line.</param>
        public static SKPath PlotLine(IGISView gisView, SKCanvas canvas, SKPaint paint, Line line, double longOffset = 0)
        {


            // A line with fewer than two points returns null without drawing.
            if (line.LinePoints.Count < 2)
            {
                return null;
            }

            SKPath gc = new SKPath();

            // The cast requires AsGPPoints to return a List<GPoint>.
            List<GPoint> pnt = (List<GPoint>)line.AsGPPoints();

            GPoint asGPOffset;
            asGPOffset = pnt[0].Clone(longOffset, 0);

            SKPoint aSKPoint = PointAdapter.Convert(gisView.GetPixelPoint(asGPOffset));


            gc.MoveTo(aSKPoint);
            // adjust Longitude to display nearest the previous point
            // if the leg crosses the antimeridian of dateline

            for (int i = 1; i < pnt.Count; i++)
            {
                // Each point is denormalised against the first point, pnt[0], not against its
                // neighbour. It is then offset and converted to pixels.
                GPoint denorm = DenormaliseForDisplay(pnt[0], pnt[i], longOffset);

                SKPoint ns = PointAdapter.Convert(gisView.GetPixelPoint(denorm));
                gc.LineTo(ns);
            }

            // When IsComplete is set, the path is closed back to the first point.
            if (line.IsComplete)
            {
                gc.Close();
            }

            // draw the SKPath
            canvas.DrawPath(gc, paint);

            // The path is returned undisposed after drawing, so the caller owns it.
            return gc;
        }

        #endregion

        /// <summary>
        /// Adds segment connecting GeogPositions
        /// </summary>
        /// <param name="gisView"></param>
        /// <param name="gc"></param>
        /// <param name="fromWpt"></param>
        /// <param name="toWpt"></param>
        public static void AddSegment(IGISView gisView, SKPath gc, GeogPosition fromWpt, GeogPosition toWpt, double longOffset)
        {
            Vector2 fromMapPt;
            Vector2 toMapPt;
            GPoint ahead;

            if (gisView != null)
            {
                // Uses the same projection steps as AddRouteLineSegment. Instead of clipping,
                // though, the whole segment is added only when it intersects the view's pixel
                // bounds, split into 600-pixel steps by CreateLongLinePath.
                ahead = DenormaliseForDisplay(fromWpt.Point, toWpt.Point);

                GPoint fromMappt1 = fromWpt.Point.Clone(longOffset, 0);
                GPoint toMappt1 = ahead.Clone(longOffset, 0);


                fromMapPt = gisView.GetPixelPoint(fromMappt1);
                toMapPt = gisView.GetPixelPoint(toMappt1);

                GPoint p1;
                GPoint p2;

                p1 = new GPoint(fromMapPt.X, fromMapPt.Y);
                p2 = new GPoint(toMapPt.X, toMapPt.Y);

                if (gisView.GetPixelBounds().Intersects(p1, p2))
                {
                    SKPoint pt1 = PointAdapter.Convert(fromMapPt);
                    SKPoint pt2 = PointAdapter.Convert(toMapPt);

                    CreateLongLinePath(gc, pt1, pt2, 600);
                }
            }
        }



        #endregion
        #region text support routines

        /// <summary>
        /// Gets midpoint of the line's run length.
        /// </summary>
        /// <returns>The RunLength Midpoint point osition. When RunLength is zero value is inconsequential and will be Latitude=0 and Longitude=0.</returns>
        /// <param name="line">Line.</param>
        public static GlobeData.TextPoint GetRunLengthMidpoint(GlobeData.Line line)
        {

            // Both coordinates start at 0 and are only replaced by a matching branch. An empty
            // line returns (0,0), and a caught exception returns whatever had been set by then.
            float latt = 0;
            float longt = 0;

            //calculate RunLengthMidpoint of line
            try
            {
                if (line.Points.Length != 0)
                {

                    if (line.Points.Length == 0)
                    {
                        latt = line[0].Latitude;
                        longt = line[0].Longitude;
                    }
                    else if (line.Points.Length == 2)
                    {
                        latt = (line[0].Latitude + line[1].Latitude) * 0.5f;
                        longt = (line[0].Longitude + line[1].Longitude) * 0.5f;
                    }
                    else if (line.Points.Length > 2)
                    {
                        // For more than two points, the run length is a planar sum in degree
                        // units, with latitude and longitude differences weighted alike.
                        // pointsLengths[i] holds the run length up to point i.
                        List<double> pointsLengths = new List<double>();

                        pointsLengths.Add(0);

                        double s = 0;
                        GlobeData.TextPoint prevPt = line[0];
                        //calculate run length to each endpoint
                        for (int i = 1; i < line.PointCount; i++)
                        {
                            GlobeData.TextPoint currPt = line[i];

                            double dlat1 = (currPt.Latitude - prevPt.Latitude);
                            double dlon1 = (currPt.Longitude - prevPt.Longitude);

                            double d1 = Math.Sqrt(dlat1 * dlat1 + dlon1 * dlon1);

                            s += d1;
                            pointsLengths.Add(s);

                            prevPt = currPt;
                        }

                        //find endpoint at middle of run
                        double middleLength = s * 0.5;

                        // The loop stops at the first cumulative length above the middle, and
                        // stepping back one gives the segment that contains the middle. For points
                        // (0,0), (0,2), (0,6) as lat,lon: lengths are 0, 2, 6 and the middle is 3.
                        // The loop stops at index 2, index becomes 1, and the ratio is (3-2)/(6-2)
                        // = 0.25. The longitude is 0.75×2 + 0.25×6 = 3.
                        int index = 0;
                        foreach (double l in pointsLengths)
                        {
                            if (middleLength < l)
                                break;

                            index++;
                        }
                        index--;

                        //determine location based on ratio
                        float ratio = 0;
                        // When no cumulative length exceeds the middle, such as when every point
                        // coincides and all lengths are 0, index ends at the last point. The plain
                        // average of the first and last points is then used.
                        if ((index + 1) < pointsLengths.Count)
                        {
                            ratio = (float)((middleLength - pointsLengths[index]) / (pointsLengths[index + 1] - pointsLengths[index]));

                            GlobeData.TextPoint pt0 = line[index];
                            GlobeData.TextPoint pt1 = line[index + 1];

                            latt = (1f - ratio) * pt0.Latitude + ratio * pt1.Latitude;
                            longt = (1f - ratio) * pt0.Longitude + ratio * pt1.Longitude;
                        }
                        else
                        {
                            //calculate simple midpoint
                            latt = (line[0].Latitude + line[pointsLengths.Count - 1].Latitude) * 0.5f;
                            longt = (line[0].Longitude + line[pointsLengths.Count - 1].Longitude) * 0.5f;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionHandler and not rethrown. The method still
                // returns a point.
                new Drasavo.Data.General.ExceptionHandler(ex);
            }

            return new GlobeData.TextPoint(latt, longt);
        }



        #endregion





        #region property accessor overrides

        /// <summary>
        /// Determine whether from or to point of the segment crosses the date line ...
        /// in which cas the line is broken ....
        /// </summary>
        /// <param name="fromPt"></param>
        /// <param name="leftAhead"></param>
        /// <returns></returns>
        private static bool CrossesDateLine(GeogPosition fromPt, GPoint leftAhead)
        {
            // The sign test runs only when DLong between fromPt's longitude and 180 is under 90.
            // The segment then counts as crossing when the two x values have opposite signs.
            // Farther from 180, the method returns false, so a sign change near 0 longitude does
            // not count.
            if (GeogPosition.DLong(fromPt.Longitude, 180) < 90)
            {
                return fromPt.Point.x * leftAhead.x < 0;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Draw text at pixel point
        /// </summary>
        /// <param name="text"></param>
        /// <param name="atPixelXY"></param>
        /// <param name="paint"></param>
        /// <param name="canvas"></param>
        /// <param name="fontFamily"></param>
        /// <param name="textSize"></param>
        /// <param name="xOffset"></param>

        // text splitter
        public static void DrawText(string text, SKPoint atPixelXY, SKPaint paint,
            SKCanvas canvas, string fontFamily, int textSize, float xOffset = 0)
        {

            // Null, empty or whitespace-only text draws nothing.
            if (!(text == null))
            {
                if (!(string.IsNullOrEmpty(text.Trim())))
                {
                    using (SKTypeface _Typeface = SKTypeface.FromFamilyName(fontFamily, SKFontStyle.Bold))
                    {
                        using (SKFont _Font_TypeFace = new SKFont(_Typeface, textSize))
                        {
                            float len = 0;

                            // Lines are split on Environment.NewLine, and empty entries are
                            // dropped.
                            string[] parts = text.Split(new string[] { Environment.NewLine },
                                         StringSplitOptions.RemoveEmptyEntries);

                            // The block is placed above the anchor: with 3 lines at size 20, the
                            // first line is drawn at Y−60, then Y−40 and Y−20. The last baseline
                            // is therefore one line height above the anchor.
                            len = -_Font_TypeFace.Size * parts.Length;

                            foreach (var part in parts)
                            {
                                if (!string.IsNullOrEmpty(part.Trim()))
                                {
                                    var ms = SKTextBlob.Create(part.Trim(), _Font_TypeFace);
                                    // Each line's blob is disposed in the finally block even if
                                    // drawing throws. The typeface and font are released by the
                                    // outer usings.
                                    try
                                    {
                                        canvas.DrawText(ms, atPixelXY.X + xOffset,
                                            atPixelXY.Y + len, paint);
                                        len += _Font_TypeFace.Size;
                                    }
                                    finally { ms.Dispose(); }
                                }
                            }
                        }
                    }
                }
            }

        }


        #endregion



    }
}
