/*
 * Draws chart symbols, S-57 picture symbols and patterned line styles on Skia canvases, and builds
 * paints for highlights and user-defined lines. SkiaSymbol copies each of its paths, scales it by
 * ScaleFactor, then applies whichever extra transforms were assigned. SkiaComplexLineStyle records
 * its offset symbol paths and dashes into an SKPicture, and SkiaComplexLinePen turns that picture
 * into a repeating shader so a stroked line tiles the pattern. The highlighters stroke the same
 * geometry twice, solid and then dashed, with paints from HighlighterHelper. CustomLineStyle reads
 * and writes a four-field text form and builds a stroke paint from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Newtonsoft.Json;
using SkiaSharp;

namespace Quamero.SkiaUI.S101ENCProvider
{
    /// <summary>
    /// A default SKMatrix is all zeros and would collapse every path, so each optional transform
    /// has a flag that only its setter turns on, and Draw applies a transform only when its flag is
    /// set.
    /// </summary>
    public class SkiaSymbol : SKDrawable
    {
        public List<SkiaSymbolPath> Paths = new List<SkiaSymbolPath>();

        bool isRotationSet = false;
        SKMatrix rotation;
        public SKMatrix Rotation
        {
            get { return rotation; }
            set { rotation = value; isRotationSet = true; }
        }
        bool isTranslationSet = false;
        SKMatrix translation;
        public SKMatrix Translation
        {
            get { return translation; }
            set { translation = value; isTranslationSet = true; }
        }
        bool isScaleSet = false;
        /// <summary>
        /// Starts as an identity scale, but Draw still ignores it until Scale is assigned.
        /// </summary>
        SKMatrix scale = SKMatrix.CreateScale(1f, 1f);
        public SKMatrix Scale
        {
            get { return scale; }
            set { scale = value; isScaleSet = true; }
        }
        /// <summary>
        /// Recomputed on each read from the X scale of the primary system's TransformMMToPixel
        /// matrix. SkiaComplexLinePen uses it as well.
        /// </summary>
        public static float ScaleFactor
        {
            get { return (float)Quamero.SkiaUI.GlobeViewer.SystemInfo.Primary.TransformMMToPixel().ScaleX; }
        }
        /// <summary>
        /// Each path and paint is copied, so the shared originals are never changed. Each path is
        /// scaled by ScaleFactor first, then rotated, translated and scaled, so rotation turns
        /// about the origin of the scaled coordinates and the translation is not rotated. Stroke
        /// width scales by the same factor: 0.5 with a factor of 4 strokes at 2.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            SKMatrix transform = SKMatrix.CreateScale(ScaleFactor, ScaleFactor);

            for (int i = 0; i < Paths.Count; i++)
            {
                var path = Paths[i];
                using (var newPath = new SKPath(path.SKPath))
                using (var paint = path.SKPaint.Clone())
                {
                    newPath.Transform(ref transform);
                    paint.StrokeWidth = paint.StrokeWidth * ScaleFactor;
                    if (isRotationSet)
                        newPath.Transform(Rotation);
                    if (isTranslationSet)
                        newPath.Transform(Translation);
                    if (isScaleSet)
                        newPath.Transform(Scale);
                    canvas.DrawPath(newPath, paint);
                }
            }
        }
        /// <summary>
        /// Uses the raw path bounds, without ScaleFactor or any assigned transform. With no paths
        /// the result is an empty rectangle at the origin.
        /// </summary>
        public SKRect ComputePathBounds()
        {
            var bounds = new SKRect();
            this.Paths.ForEach(path =>
            {
                bounds.Union(path.SKPath.Bounds);
            });
            return bounds;
        }

        protected override void OnDraw(SKCanvas canvas)
        {
            Draw(canvas);
        }

        /// <summary>
        /// Disposes each path entry, but the list keeps holding the disposed entries.
        /// </summary>
        protected override void DisposeManaged()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Dispose();
            }
        }

    }

    public class SkiaS57Symbol : SKDrawable
    {
        public List<SKPicture> Pictures = new List<SKPicture>();
        public SKMatrix? Translation { get; set; }
        public SKMatrix? Rotation { get; set; }

        public static float ScaleFactor
        {
            get { return (float)Quamero.SkiaUI.GlobeViewer.SystemInfo.Primary.TransformMMToPixel().ScaleX; }
        }
        /// <summary>
        /// Replays each picture at its recorded coordinates under the canvas's current matrix.
        /// ScaleFactor is not applied here.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            for (int i = 0; i < Pictures.Count; i++)
            {
                var picture = Pictures[i];
                canvas.DrawPicture(picture);
            }
        }
        /// <summary>
        /// Unions the cull rectangles of the pictures, not their drawn content.
        /// </summary>
        public SKRect ComputeBounds()
        {
            var bounds = new SKRect();
            this.Pictures.ForEach(pic =>
            {
                bounds.Union(pic.CullRect);
            });
            return bounds;
        }

        protected override void OnDraw(SKCanvas canvas)
        {
            Draw(canvas);
        }

        /// <summary>
        /// Disposes the pictures before the base cleanup runs.
        /// </summary>
        protected override void DisposeManaged()
        {
            foreach (var item in Pictures)
            {
                item.Dispose();
            }
            base.DisposeManaged();
        }

    }

    public class SkiaComplexLineStyle : SKDrawable
    {
        public float IntervalLength;
        /// <summary>
        /// Each key is a horizontal offset. Draw shifts every path in its list right by the key and
        /// down by SKPaint.StrokeWidth.
        /// </summary>
        public Dictionary<float, List<SkiaSymbolPath>> SkiSymbolPaths = new Dictionary<float, List<SkiaSymbolPath>>();
        public List<SKPath> Dashes = new List<SKPath>();

        public SKPaint SKPaint;
        public SKRect SourceRect;

        public SKRect DestRect;


        /// <summary>
        /// Draw moves all content down by the stroke width, so the bottom of the cull rect is
        /// extended by twice that width. For example, SourceRect (0,0,20,4) with stroke 1 records
        /// into (0,0,20,6).
        /// </summary>
        public SKPicture CreatePicture()
        {
            SKPicture picture = null;
            using (SKPictureRecorder recorder = new SKPictureRecorder())
            {
                var cullRect = new SKRect(
                    SourceRect.Left,
                    SourceRect.Top,
                    SourceRect.Right,
                    SourceRect.Bottom + (SKPaint.StrokeWidth * 2.0f));
                recorder.BeginRecording(cullRect);
                Draw(recorder.RecordingCanvas);
                picture = recorder.EndRecording();
            }
            return picture;
        }

        /// <summary>
        /// The cull rect is SourceRect mapped through the matrix, without the stroke extension. The
        /// content comes from Draw(canvas, matrix), which records the untransformed picture and
        /// replays it through the matrix.
        /// </summary>
        public SKPicture CreatePicture(SKMatrix sKMatrix)
        {
            SKPicture picture = null;
            using (var recorder = new SKPictureRecorder())
            {
                var cullRect = sKMatrix.MapRect(SourceRect);

                recorder.BeginRecording(cullRect);
                Draw(recorder.RecordingCanvas, sKMatrix);
                picture = recorder.EndRecording();
            }
            return picture;
        }

        /// <summary>
        /// Dictionary key order sets the drawing order of the symbol groups. Each symbol path uses
        /// its own paint, while the dashes use the style's SKPaint.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            foreach (var item in SkiSymbolPaths.Keys)
            {
                for (int i = 0; i < SkiSymbolPaths[item].Count; i++)
                {
                    var symbol = SkiSymbolPaths[item][i];
                    var translate = SKMatrix.CreateTranslation(item, SKPaint.StrokeWidth);
                    using (var path = new SKPath(symbol.SKPath))
                    {
                        path.Transform(translate);
                        canvas.DrawPath(path, symbol.SKPaint);
                    }
                }
            }

            for (int j = 0; j < Dashes.Count; j++)
            {
                using (var dash = new SKPath(Dashes[j]))
                {
                    dash.Transform(SKMatrix.CreateTranslation(0, SKPaint.StrokeWidth));
                    canvas.DrawPath(dash, SKPaint);
                }
            }
        }

        /// <summary>
        /// Records a new picture on every call and disposes it once it has been drawn.
        /// </summary>
        public void Draw(SKCanvas canvas, SKMatrix sKMatrix)
        {
            using (var picture = CreatePicture())
            {
                canvas.DrawPicture(picture, ref sKMatrix, null);
            }
        }

        protected override void OnDraw(SKCanvas canvas)
        {
            Draw(canvas);
        }

        protected override void DisposeManaged()
        {
        }
    }

    /// <summary>
    /// Leaves Picture and Shader unset when the style is null, so the pen is then a plain default
    /// paint.
    /// </summary>
    public class SkiaComplexLinePen : SKPaint
    {
        SkiaComplexLineStyle skiaComplexLineStyle;

        /// <summary>
        /// Returns degrees, which RotationForPen adds to the segment angle.
        /// </summary>
        public Func<double> OnGetWorldRotation;

        public SkiaComplexLinePen(SkiaComplexLineStyle skiaComplexLineStyle)
        {
            this.skiaComplexLineStyle = skiaComplexLineStyle;
            if (this.skiaComplexLineStyle != null)
            {
                FilterQuality = SKFilterQuality.Low;
                IsAntialias = true;
                IsStroke = true;

                Picture = this.skiaComplexLineStyle.CreatePicture();
                Shader = Picture.ToShader();
            }
        }

        public SKPicture Picture { get; set; }

        /// <summary>
        /// Changes this pen in place and returns it for chaining. The offset of half the tile
        /// height is applied before the caller's transform, and because the tiling repeats on both
        /// axes, it only shifts the phase of the pattern across the stroke. The stroke width is the
        /// tile height times ScaleFactor: a tile 6 high with a factor of 4 gives 24.
        /// </summary>
        public SkiaComplexLinePen ApplyTransform(SKMatrix transform)
        {
            var translation = SKMatrix.CreateTranslation(0.0f, Picture.CullRect.Height / 2);
            transform = transform.PreConcat(translation);

            this.StrokeWidth = Picture.CullRect.Height * SkiaSymbol.ScaleFactor;

            this.Shader = Picture.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, transform, Picture.CullRect);
            return this;
        }

        /// <summary>
        /// Y is taken as start minus end because canvas Y grows downward, which makes
        /// counterclockwise angles positive. For example, start (0,0) and end (10,-10) give
        /// atan2(10,10), which is 45 degrees.
        /// </summary>
        public double RotationForPen(SKPoint start, SKPoint end)
        {
            var radAngle = Math.Atan2(start.Y - end.Y, end.X - start.X);
            var angle = 180.0 * radAngle / Math.PI;
            if (OnGetWorldRotation != null)
            {
                angle = angle + OnGetWorldRotation();
            }

            return angle;
        }
    }
    /// <summary>
    /// The dashed stroke is drawn over the solid one on the same geometry, so the dash gaps show
    /// the solid colour and the outline alternates between two colours.
    /// </summary>
    public static class RectHighlighter
    {
        public static void Draw(SKCanvas canvas, SKRect rect)
        {
            using (SKPaint solidLine = HighlighterHelper.GetSolidLinePaint())
                canvas.DrawRect(rect, solidLine);

            using (SKPaint dashedLine = HighlighterHelper.GetDashedLinePaint())
                canvas.DrawRect(rect, dashedLine);
        }
    }
    public static class CircleHighlighter
    {
        /// <summary>
        /// The radius is in canvas units and defaults to 100.
        /// </summary>
        public static void Draw(SKCanvas canvas, SKPoint point, float radius = 100)
        {
            using (SKPaint solidLine = HighlighterHelper.GetSolidLinePaint())
                canvas.DrawCircle(point, radius, solidLine);

            using (SKPaint dashedLine = HighlighterHelper.GetDashedLinePaint())
                canvas.DrawCircle(point, radius, dashedLine);
        }
    }

    public static class LineHighlighter
    {
        /// <summary>
        /// Fewer than two points draws nothing. A segment is skipped if either end has a NaN
        /// coordinate, so one NaN point leaves a gap in the line.
        /// </summary>
        public static void Draw(SKCanvas canvas, List<SKPoint> pts)
        {
            using (SKPaint solidLine = HighlighterHelper.GetSolidLinePaint())
            using (SKPaint dashedLine = HighlighterHelper.GetDashedLinePaint())
            {
                if (pts.Count > 1)
                {
                    for (int i = 0; i <= pts.Count - 2; i++)
                    {
                        if (!float.IsNaN(pts[i].X) && !float.IsNaN(pts[i].Y) && !float.IsNaN(pts[i + 1].X) && !float.IsNaN(pts[i + 1].Y))
                        {
                            canvas.DrawLine(pts[i], pts[i + 1], solidLine);
                            canvas.DrawLine(pts[i], pts[i + 1], dashedLine);
                        }
                    }
                }
            }
        }
    }

    public static class HighlighterHelper
    {
        /// <summary>
        /// The colour comes from S101SkiaExtension.OnGetColourFromToken. The stroke width of 12 is
        /// in canvas units and is not scaled by ScaleFactor.
        /// </summary>
        public static SKPaint GetSolidLinePaint()
        {
            return new SKPaint()
            {
                Color = SkiaUI.S101ENCProvider.S101SkiaExtension.OnGetColourFromToken("CHYLW"),
                IsStroke = true,
                StrokeWidth = 12
            };
        }

        /// <summary>
        /// The dash pattern is 40 on and 40 off, with a phase of 40.
        /// </summary>
        public static SKPaint GetDashedLinePaint()
        {
            return new SKPaint()
            {
                Color = SkiaUI.S101ENCProvider.S101SkiaExtension.OnGetColourFromToken("CHMGD"),
                IsStroke = true,
                StrokeWidth = 12,
                PathEffect = SKPathEffect.CreateDash(new float[] { 40, 40 }, 40)
            };
        }
    }
    /// <summary>
    /// Intervals scale with the line width. Each property builds a new effect on every read, and
    /// the caller owns it.
    /// </summary>
    public class SKPathEffects
    {
        float width;
        public SKPathEffects(float lineWidth)
        {
            width = lineWidth;
        }

        public SKPathEffect Dash
        {
            get  
            { 
                return SKPathEffect.CreateDash(new float[] { width * 10, width * 10 }, 0);
            }
        }
        
        public SKPathEffect Dot
        {
            get
            {
                // A zero-length on interval draws only the stroke caps, so the round caps set by
                // CreatePaint become dots. With width 3, the dots fall every 6 units.
                return SKPathEffect.CreateDash(new float[] { 0, width * 2 }, width * 2);
            }
        }
        
        public SKPathEffect DashDot
        {
            get
            {
                // The pattern is a dot, a gap of 2w, a dash of 10w, then another gap of 2w.
                return SKPathEffect.CreateDash(new float[] { 0, width * 2, width *10, width * 2 }, 0);
            }
        }
    }
    public class CustomLineStyle
    {
        public CustomLineStyle()
        { }

        public CustomLineStyle(string customStyle)
        {
            AsString = customStyle;
        }

        public string HexadecimalString = "#FF070000";
        public LineStyle LineStyle = LineStyle.Dash;
        public int Thickness = 3;
        public int Opacity = 50;



        /// <summary>
        /// The getter joins the four fields with ", ". Int32.TryParse accepts the leading space, so
        /// the text round-trips. The setter splits on commas or semicolons and ignores any input
        /// that does not split into exactly four parts. A LineStyle that fails to parse keeps its
        /// old value, but a failed Thickness or Opacity parse sets that field to 0.
        /// </summary>
        public string AsString
        {
            get { return $"{HexadecimalString}, {(int)LineStyle}, {Thickness}, {Opacity}"; }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        var items = value.Split(",;".ToCharArray());
                        if (items.Length == 4)
                        {
                            HexadecimalString = items[0];
                            int temp;
                            if (Int32.TryParse(items[1], out temp))
                                LineStyle = (LineStyle)temp;
                            Int32.TryParse(items[2], out Thickness);
                            Int32.TryParse(items[3], out Opacity);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// If SKColor.Parse throws, the exception is swallowed before the switch runs, so the paint
        /// keeps its default colour and gets no path effect. Any LineStyle other than the three
        /// handled cases gives a solid round-capped line.
        /// </summary>
        public SKPaint CreatePaint()
        {
            var paint = new SKPaint()
            {
                StrokeWidth = Thickness,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                IsStroke = true,
            };
            try
            {
                if (!String.IsNullOrEmpty(HexadecimalString))
                    paint.Color = SKColor.Parse(HexadecimalString);
                var effects = new SKPathEffects(Thickness);
                switch (LineStyle)
                {
                    case LineStyle.Dash:
                        paint.PathEffect = effects.Dash;
                        break;
                    case LineStyle.Dot:
                        paint.PathEffect = effects.Dot;
                        break;
                    case LineStyle.DashDot:
                        paint.PathEffect = effects.DashDot;
                        break;
                }
            }
            catch { }
            return paint;
        }
    }
}
