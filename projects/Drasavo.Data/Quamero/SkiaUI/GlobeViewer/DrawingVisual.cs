/*
 * Paints one globe shape onto a SkiaSharp canvas: GetPath turns the shape's Transformed point
 * arrays into an SKPath, and Draw fills a polygon with each paint in Brushes and then outlines it
 * with Pen, or strokes a line with Pen. Complex line pens are not drawn directly; the matching
 * Render method builds a rotate-then-translate matrix from RotationAngle and the path's first
 * point and asks the OnGetRotatedTranslatedPen delegate for the paint. Nothing is drawn until the
 * shape's Contours has a Transformed array, and any exception while drawing goes to
 * ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SkiaSharp;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.GlobeViewer.GlobeView;
using Drasavo.IO.Spatial;
using Drasavo.Data.General;
using Quamero.SkiaUI.S101ENCProvider;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class DrawingVisual : SKDrawable, IDrawingVisual
    {
        /// <summary>
        /// Source of the geometry; its type picks the branch in Draw and GetPath, and a shape that
        /// is neither Polygon nor Line draws nothing and yields an empty path.
        /// </summary>
        private Shape shape;

        public DrawingVisual(Shape shape)
        {
            this.shape = shape;
            Brushes = new List<SKPaint>();
        }

        /// <summary>
        /// Degrees of rotation, applied before translation in both complex-line matrices.
        /// </summary>
        public float RotationAngle { get; set; }

        /// <summary>
        /// Called with the finished matrix to get the paint for a complex line; while it is null,
        /// lines with complex pens are not drawn at all.
        /// </summary>
        public RotateTranslatePen OnGetRotatedTranslatedPen { get; set; }

        protected override void OnDraw(SKCanvas canvas)
        {
            Draw(canvas);
        }

        public void Draw(SKCanvas canvas)
        {
            if (Contours != null && Contours.Transformed != null)
            {
                try
                {
                    if (shape is Polygon)
                    {
                        using (var path = GetPath())
                        {
                            // Each brush is clipped to the outline, so the outer half of a
                            // stroking brush is cut off; Save and Restore drop the clip before the
                            // next brush and before the Pen outline, which is drawn unclipped.
                            foreach (var item in Brushes)
                            {
                                canvas.Save();
                                canvas.ClipPath(path, SKClipOperation.Intersect);
                                canvas.DrawPath(path, item);
                                canvas.Restore();
                            }

                            if (Pen != null)
                            {
                                canvas.DrawPath(path, Pen);
                            }
                        }
                    }
                    else if (shape is Line)
                    {
                        if (Pen != null)
                        {
                            using (var path = GetPath())
                            {
                                // Complex pens get their paint from the delegate with a
                                // position-dependent matrix; any other paint strokes the path as
                                // it is.
                                switch (Pen)
                                {
                                    case SkiaComplexLinePen pen:
                                        RenderComplexLineS101(canvas, path);
                                        break;
                                    case SkiaComplexPatternPaintS57 pen:
                                        RenderComplexLineS57(canvas, path);
                                        break;
                                    default:
                                        canvas.DrawPath(path, Pen);

                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure ends drawing of this shape only; the exception is handed to
                    // ExceptionHandler and not rethrown.
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// The caller owns and must dispose the returned path. Polygon contours need at least three
        /// points and line contours two; shorter or null contours are skipped.
        /// </summary>
        public SKPath GetPath()
        {
            var path = new SKPath();
            Contours contours = (Contours)shape.Contours;

            if (shape is Polygon)
            {
                if (contours.Transformed.Length > 1)
                {
                    //Set the Fill Type to SKPathFillType.EvenOdd in order to create cut-out shapes
                    path.FillType = SKPathFillType.EvenOdd;

                    // Example: an outer ring plus one inner ring; points inside the inner ring are
                    // enclosed twice, an even count, so they stay unfilled and form a hole.
                    for (int j = 0; j < contours.Transformed.Length; j++)
                    {
                        var shapeContour = contours.Transformed[j];

                        if (shapeContour != null && shapeContour.Length > 2)
                        {
                            using (var shapePath = new SKPath())
                            {
                                shapePath.AddPoly(shapeContour, true);
                                path.AddPath(shapePath);
                            }
                        }
                    }
                }
                else
                {
                    var shapeContour = contours.Transformed[0];
                    if (shapeContour != null && shapeContour.Length > 2)
                    {
                        path.AddPoly(shapeContour, true);
                    }
                }
            }

            if (shape is Line)
            {
                // Each contour becomes its own open subpath, so separate runs are never joined to
                // each other.
                for (int j = 0; j < contours.Transformed.Length; j++)
                {
                    var shapeContour = contours.Transformed[j];

                    if (shapeContour != null && shapeContour.Length > 1)
                    {
                        path.AddPoly(shapeContour, false);
                    }
                }
            }

            return path;
        }

        public Contours Contours
        {
            get
            {
                return (Contours)shape.Contours;
            }
        }

        public Shape Shape
        {
            get
            {
                return this.shape;
            }
        }

        public List<SKPaint> Brushes { get; set; }

        public SKPaint Pen { get; set; }

        /// <summary>
        /// Converts the integer device clip rectangle to floats, intersects it with the path
        /// bounds, and returns that rectangle together with its centre.
        /// </summary>
        private static (float screenCenterX, float screenCenterY, SKRect boundsFloat) GetIntersectionCenter(SKCanvas canvas, SKPath path)
        {
            var bounds = new SKRect() { Left = canvas.DeviceClipBounds.Left, Top = canvas.DeviceClipBounds.Top, Right = canvas.DeviceClipBounds.Right, Bottom = canvas.DeviceClipBounds.Bottom };

            var boundsFloat = SKRect.Intersect(bounds, path.Bounds);

            return (boundsFloat.MidX, boundsFloat.MidY, boundsFloat);
        }

        private void RenderComplexLineS57(SKCanvas canvas, SKPath path)
        {
            RotateTranslatePen rotateTranslatePen = OnGetRotatedTranslatedPen;

            if (rotateTranslatePen != null)
            {
                var pointCollection = path.Points;
                var firstPoint = pointCollection.FirstOrDefault();

                // Rotation is applied first, then PostConcat moves the result to the path's first
                // point; e.g. 90 degrees and first point (10,20) map pattern point (1,0) to (0,1)
                // and then to (10,21). An empty path gives first point (0,0).
                SKMatrix matrixAll = SKMatrix.CreateRotationDegrees(RotationAngle);
                matrixAll = matrixAll.PostConcat(SKMatrix.CreateTranslation(firstPoint.X, firstPoint.Y));

                SKPaint paint = rotateTranslatePen(matrixAll);

                canvas.DrawPath(path, paint);
            }

        }

        private void RenderComplexLineS101(SKCanvas canvas, SKPath path)
        {
            RotateTranslatePen rotateTranslatePen = OnGetRotatedTranslatedPen;

            if (rotateTranslatePen != null)
            {
                var pointCollection = path.Points;
                var firstPoint = pointCollection.FirstOrDefault();

                SKMatrix matrixAll = SKMatrix.CreateRotationDegrees(RotationAngle);
                // Same as the S57 matrix, but scaled by SkiaSymbol.ScaleFactor after rotating;
                // with factor 2 the example point (1,0) lands at (10,22).
                matrixAll = matrixAll.PostConcat(SKMatrix.CreateScaleTranslation(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor, firstPoint.X, firstPoint.Y));

                SKPaint paint = rotateTranslatePen(matrixAll);

                canvas.DrawPath(path, paint);
            }

        }
    }
}
