/*
 * Draws area and line features with paint produced on demand by brush and pen provider delegates.
 * The Brush and Pen getters call the providers on every read, store the result in the base
 * property and return it. Polygons reach the base renderer only when HasSimplePen holds. Lines
 * with a simple pen go to the base renderer; otherwise each segment is drawn as its own
 * DrawingVisual with a complex pattern pen rotated to the segment's direction. Visibility requires
 * every query added through AddVisibility to pass.
 */
using System.Collections.Generic;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using static Quamero.GlobeViewer.GlobeView.PresenterBase;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class ThemedPresenter : SkiaGlobeObjectPresenter, IAggregatedVisibility
    {
        /// <summary>
        /// Both providers must be non-null; the one-argument constructors supply NullPen or
        /// NullBrush in place of the missing one.
        /// </summary>
        public ThemedPresenter(ENCTheme.BrushProvider brush, ENCTheme.PenProvider pen)
        {
            if (brush == null)
                throw new System.ArgumentNullException(nameof(brush));
            if (pen == null)
                throw new System.ArgumentNullException(nameof(pen));

            this.fill = brush;            
            this.edge = pen;
            this.VisibilityCheck = AggregateVisibility;
        }

        public ThemedPresenter(ENCTheme.BrushProvider brush)
            : this(brush, new ENCTheme.PenProvider(ENCTheme.NullPen))
        {}

        public ThemedPresenter(ENCTheme.PenProvider pen)
            : this(new ENCTheme.BrushProvider(ENCTheme.NullBrush), pen)
        { }
        
        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        private ENCTheme.BrushProvider fill = new ENCTheme.BrushProvider(ENCTheme.NullBrush);

        public ENCTheme.BrushProvider Fill
        {
            get { return this.fill; }
            set { this.fill = value; }
        }

        private ENCTheme.PenProvider edge = new ENCTheme.PenProvider(ENCTheme.NullPen);

        public ENCTheme.PenProvider Edge
        {
            get { return this.edge; }
            set { this.edge = value; }
        }

        public override SkiaSharp.SKPaint Brush
        {
            get
            {
                var b = this.Fill();
                // should really be a clone
                base.Brush = b;
                return b;
            }
        }

        public override SkiaSharp.SKPaint Pen
        {
            get
            {
                var p = this.Edge();
                base.Pen = p;
                return p;
            }
        }

        /// <summary>
        /// Reading Pen here calls the Edge provider and updates base.Pen as a side effect.
        /// </summary>
        public override bool LineGeometryRequired => this.Pen == null || this.HasSimplePen;

        /// <summary>
        /// Fill is called and its result discarded. When HasSimplePen is false, nothing is added
        /// for the polygon.
        /// </summary>
        public override void RenderPolygon(IDrawingVisual visual, Polygon polygon, RenderingResult result)
        {
            this.Fill();
            // if only rendering line fills (VOID) the outline is optional
            if (this.HasSimplePen)
            {
                base.RenderPolygon(visual, polygon, result);
            }
        }

        public override void RenderPolyline(IDrawingVisual visual, Line line, RenderingResult result)
        {
            if (this.HasSimplePen)
            {
                base.RenderPolyline(visual, line, result);
            }
            else
            {
                RenderComplexLine(visual, line, result);
            }
        }

        /// <summary>
        /// Splits the line into PointCount-1 two-point segments, so 4 points give 3 visuals and
        /// fewer than 2 give none. Each segment is rebuilt from latitude and longitude so its own
        /// geometry can be created. The rotation comes from the projected end points, and a segment
        /// is added only when Pen is a SkiaComplexPatternPaintS57.
        /// </summary>
        private void RenderComplexLine(IDrawingVisual visual, Line line, RenderingResult result)
        {
            for (int index = 0; index < line.PointCount-1; index++)
            {
                var p1 = PointAdapter.Convert(line.ProjectedPoints[index]);
                var p2 = PointAdapter.Convert(line.ProjectedPoints[index + 1]);

                var pointBuilder = new LineBuilder();
                pointBuilder.AddPoint(line.Points[index].Latitude, line.Points[index].Longitude);
                pointBuilder.AddPoint(line.Points[index+1].Latitude, line.Points[index+1].Longitude);

                var globeArc = new Line(pointBuilder);

                GeometryFactory.CreatePolylineGeometry(globeArc);

                var v = new Quamero.SkiaUI.GlobeViewer.DrawingVisual(globeArc);
                var rotateTranslatePen = Pen as SkiaComplexPatternPaintS57;
                if (rotateTranslatePen != null)
                {
                    v.Pen = rotateTranslatePen;
                    v.RotationAngle = (float) ENCTheme.RotationForPen(p1, p2);
                    v.OnGetRotatedTranslatedPen = rotateTranslatePen.ApplyTransform;
                    result.AddRendering(new ScalableRendering(v));
                }
            }
        }

        /// <summary>
        /// Interpolates linearly between p0 and p1 with t = (arcLength - arcStart) / (arcEnd -
        /// arcStart). For example, start 0, end 10 and length 2.5 give t = 0.25 and a result of
        /// 0.75·p0 + 0.25·p1. A t outside 0 to 1 extrapolates, and if arcEnd is not above arcStart
        /// the zero vector is returned.
        /// </summary>
        protected System.Numerics.Vector2 NextPoint(float arcLength, float arcStart, float arcEnd, System.Numerics.Vector2 p0, System.Numerics.Vector2 p1)
        {
            // if the end points are the same nothing can be done
            if (arcEnd > arcStart)
            {
                // for the line, work out some
                var t = (arcLength - arcStart)/(arcEnd - arcStart);
                var point = new System.Numerics.Vector2(((1 - t) * p0.X), ((1 - t) * p0.Y));
                var other = new System.Numerics.Vector2(t * p1.X, t * p1.Y);
                point = new System.Numerics.Vector2(point.X + other.X, point.Y + other.Y);
                return point;
            }
            return new System.Numerics.Vector2();
        }

        /// <summary>
        /// Returns false at the first failing query; with no queries it returns true.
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
