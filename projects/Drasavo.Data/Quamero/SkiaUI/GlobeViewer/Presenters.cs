/*
 * Skia-backed presenters that turn globe objects (polygons, polylines, text points, images and
 * icons) into rendering objects and add them to a RenderingResult. The shape presenter fills a
 * DrawingVisual with one brush and a pen. It prefers explicitly assigned SKPaints and otherwise
 * looks paints up in an IResourceCache by the key of its BrushInfo or PenInfo. Assigning Brush or
 * Pen also recomputes the inherited HasSimpleBrush and HasSimplePen flags. The text presenter
 * draws with a full SKPaint when one is set, or else with a plain colour, while the image and icon
 * presenters wrap a fixed bitmap.
 */
using System;
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using SkiaSharp;
using Quamero.Media;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class SkiaGlobeObjectPresenter : GlobeObjectPresenter
    {
        SKPaint brush;
        SKPaint pen;
        SKPaint overrideBrush;
        SKPaint overridePen;
        private IResourceCache resourceCache;

        /// <summary>
        /// For subclasses that supply their paints themselves (the S-57 themed presenters); until
        /// then both paints are null, which counts as simple.
        /// </summary>
        public SkiaGlobeObjectPresenter()
        {
            this.Brush = null;
            this.Pen = null;
        }
        /// <summary>
        /// The brush must be non-null because its colour is read at once; no pen or PenInfo is set
        /// here.
        /// </summary>
        public SkiaGlobeObjectPresenter(SKPaint brush)
        {
            this.Brush = brush;
            this.BrushInfo = new BrushInfo(brush.Color.ToString());
        }
        public SkiaGlobeObjectPresenter(SKPaint brush, SKPaint pen)
        {
            this.Brush = brush;
            // Assigns the field rather than the Pen property, so HasSimplePen is not recomputed by
            // this constructor.
            this.pen = pen;

            if (brush != null)
                this.BrushInfo = new BrushInfo(brush.Color.ToString());
            if (pen != null)
                this.PenInfo = new PenInfo(new BrushInfo(pen.Color.ToString()), pen.StrokeWidth);
        }
        /// <summary>
        /// Paints are built from the cache up front, and any failure is swallowed. If the brush is
        /// created but the pen call throws, Brush is kept and Pen stays null, so rendering falls
        /// back to looking the pen up by PenInfo.Key.
        /// </summary>
        public SkiaGlobeObjectPresenter(IResourceCache resourceCache, BrushInfo brushInfo, PenInfo penInfo = null)
            :base(brushInfo,penInfo)
        {
            this.resourceCache = resourceCache;
            try
            {
                if (this.resourceCache != null)
                {
                    Brush = this.resourceCache.CreateSolidColourBrush(brushInfo);
                    Pen = this.resourceCache.CreatePenStroke(penInfo);
                }
            }
            catch { }
        }
        public IResourceCache ResourceCache { get{ return resourceCache;} }
        /// <summary>
        /// Failures such as a visual that is not a DrawingVisual go to ExceptionHandler, and no
        /// rendering is added for that polygon.
        /// </summary>
        public override void RenderPolygon(IDrawingVisual visual, Polygon polygon, RenderingResult result)
        {
            try
            {
                DrawingVisual skiavisual = (DrawingVisual)visual;
                // Clearing first leaves at most one brush on the visual. When neither Brush nor a
                // cache lookup applies, the visual has no brush at all.
                skiavisual.Brushes.Clear();
                //we add the specific brush
               if(Brush!=null)
                    skiavisual.Brushes.Add(Brush);
                else if(BrushInfo!=null && ResourceCache!=null)
                    skiavisual.Brushes.Add(ResourceCache.GetBrush(BrushInfo.Key));

                // When neither branch applies, the visual keeps whatever pen it already had.
                if (Pen != null)
                    skiavisual.Pen = Pen;
                else if (PenInfo != null && ResourceCache != null)
                    skiavisual.Pen=ResourceCache.GetPen(PenInfo.Key);

                

                // The visual is passed on with the current Highlight state.
                ScalableRendering rendering = new ScalableRendering(skiavisual, Highlight);
                result.AddRendering(rendering);
            }
            catch (Exception ex)
            {
              new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Uses the same precedence as RenderPolygon: an assigned paint first, then a lookup by
        /// key.
        /// </summary>
        public override void RenderPolyline(IDrawingVisual visual, Line line, RenderingResult result)
        {
            try
            {
                DrawingVisual skiavisual = (DrawingVisual)visual;

                //we add the specific brush
                skiavisual.Brushes.Clear();
                //we add the specific brush
                if (Brush != null)
                    skiavisual.Brushes.Add(Brush);
                else if (BrushInfo != null)
                    skiavisual.Brushes.Add(ResourceCache.GetBrush(BrushInfo.Key));

                if (Pen != null)
                    skiavisual.Pen = Pen;
                else if (PenInfo != null)
                    skiavisual.Pen = ResourceCache.GetPen(PenInfo.Key);

                ScalableRendering rendering = new ScalableRendering(skiavisual, Highlight);
                result.AddRendering(rendering);
            }
            catch (Exception ex)
            {
               new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// A pen counts as simple when it is null or has no shader. A gradient or other shader
        /// makes HasSimplePen false.
        /// </summary>
        public virtual SKPaint Pen
        {
            get { return pen; }
            set
            {
                pen = value;
                if (value != null)
                    HasSimplePen = (pen.Shader == null);
                else
                    HasSimplePen = true;
            }
        }

        public virtual SKPaint Brush
        {
            get { return brush; }
            set
            {
                brush = value;
                // A null brush counts as simple, the same as a brush without a shader.
                HasSimpleBrush = (brush == null || brush.Shader == null);
            }
        }

        public virtual SKPaint OverrideBrush
        {
            get
            {
                return overrideBrush;
            }
            set
            {
                overrideBrush = value;
            }
        }

        public virtual SKPaint OverridePen
        {
            get
            {
                return overridePen;
            }
            set
            {
                overridePen = value;
            }
        }


    }

    public class SkiaGlobeTextPointPresenter : GlobeTextPointPresenter
    {
        public SkiaGlobeTextPointPresenter() : base() { }

        public SkiaGlobeTextPointPresenter(SKPaint brush) : base()
        {
            SKPaint = brush;
        }

        /// <summary>
        /// Font is fixed to Arial with no paint, so rendering uses SKColor. Visibility is delegated
        /// to the inherited size-based check.
        /// </summary>
        public SkiaGlobeTextPointPresenter(SKColor colour, double textSize, double offsetX, double offsetY) : base(null, "Arial", textSize, offsetX, offsetY)
        {
            SKColor = colour;
          
            VisibilityCheck = VisibleAccordingToSize;
        }

        public SKPaint SKPaint { get; set; }
        public SKColor SKColor { get; set; }


        public override void SetFontSizeFromZoomLevel(int level)
        {
            base.SetFontSizeFromZoomLevel(level);
        }



        /// <summary>
        /// An assigned SKPaint wins over SKColor. The text is anchored at the projected point and
        /// shifted down by half the render size. For example, yPixelOffset 4 and RenderTextSize 12
        /// give a vertical offset of 10.
        /// </summary>
        public override void RenderToLayer(TextPoint point, RenderingResult result)
        {
            if (SKPaint != null)
            {

            
                TextRendering rendering = new TextRendering(point.Text, new SKPoint((float)point.Projected.X, (float)point.Projected.Y), SKPaint, base.RenderTextSize, null);
                rendering.Offset = new SKPoint((float)xPixelOffset, (float)(yPixelOffset + (RenderTextSize / 2)));
                result.AddRendering(rendering);
            }
            else
            {
                TextRendering rendering = new TextRendering(point.Text, new SKPoint((float)point.Projected.X, (float)point.Projected.Y), this.SKColor, base.RenderTextSize, null);
                rendering.Offset = new SKPoint((float)xPixelOffset, (float)(yPixelOffset + (RenderTextSize / 2)));
                result.AddRendering(rendering);
            }
        }

    }

    public class SkiaGlobeImagePresenter : GlobeImagePresenter
    {
        private readonly SKBitmap bitmap;
        readonly SKPaint paint;
        /// <summary>
        /// The paint is optional and is handed to SKBitmapRendering unchanged, null included.
        /// </summary>
        public SkiaGlobeImagePresenter(SKBitmap bitmap, SKPaint paint=null) : base()
        {
            this.bitmap = bitmap;
            this.paint=paint;
        }
        /// <summary>
        /// Only the image and the stored bitmap are used; the visual argument is ignored.
        /// </summary>
        public override void Render(Image image, IDrawingVisual visual, RenderingResult result)
        {
            result.AddRendering(new SKBitmapRendering(image, bitmap,paint));
        }
    }


    public class SkiaGlobeIconPresenter : GlobeImagePresenter
    {
        private readonly SKBitmap bitmap;

        public SkiaGlobeIconPresenter(SKBitmap bitmap) : base()
        {
            this.bitmap = bitmap;
        }
        /// <summary>
        /// The same bitmap goes to every image, wrapped as an icon rendering rather than a bitmap
        /// rendering.
        /// </summary>
        public override void Render(Image image, IDrawingVisual visual, RenderingResult result)
        {
            result.AddRendering(new SKIconRendering(image, bitmap));
        }
    }

    public static class GPointExtensions
    {
        /// <summary>
        /// Narrows double coordinates to float, which can lose precision for large values. For
        /// example, 123456789.0 becomes 123456792f.
        /// </summary>
        public static System.Numerics.Vector2 ToVector2(this GPoint gpt)
        {
            return new System.Numerics.Vector2((float)gpt.x, (float)gpt.y);
        }
    }

}
