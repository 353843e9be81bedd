/*
 * Wraps a DrawingVisual for coverage rendering: ApplyTransform maps every original contour to
 * pixels and stores the result on the visual's Contours object. Render draws polygons and lines,
 * and can overlay a highlight along the visual's path.
 */
using Drasavo.Data;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System.Linq;

namespace Quamero.SkiaUI.GlobeViewer
{
    public struct ScalableRendering : ISkiaRendering
    {
        int displayPriority = 0;
        Quamero.GlobeViewer.GlobeView.RenderingType renderingType = RenderingType.Coverage;
        public int DisplayPriority { get => displayPriority; set { displayPriority = value; } }
        public RenderingType RenderingType { get => renderingType; set { renderingType = value; } }
        private DrawingVisual drawingVisual;
        public Contours Contours { get => DrawingVisual.Contours; }
        public DrawingVisual DrawingVisual { get => drawingVisual; }

        bool highlight;

        public ScalableRendering(DrawingVisual v, bool highlight=false)
        {
            this.drawingVisual = v;
            this.DisplayPriority = 0;
            this.RenderingType = RenderingType.Coverage;
            this.highlight = highlight;
        }

        public void ApplyTransform(Transforms t)
        {
            SKMatrix transform = MediaConverter.Matrix(t.full);
            // Contours is a reference object, so writing Transformed here changes the visual even
            // though this struct is passed by value; each call replaces the whole array.
            Contours.Transformed = new SKPoint[Contours.Orginal.Count][];
            for (var j = 0; j < Contours.Orginal.Count; j++)
            {
                SKPoint[] points = Contours.Orginal[j];
                // MapPoints returns a new array, so Orginal stays untouched for the next
                // transform.
                SKPoint[] newPoints = transform.MapPoints(points);
                Contours.Transformed[j] = newPoints;
            }
        }
        public void Render(SKCanvas canvas)
        {
            // Shapes other than Polygon and Line are not drawn, but the highlight below still
            // runs.
            if (DrawingVisual.Shape is Quamero.GlobeViewer.GlobeView.GlobeData.Polygon)
            {
                DrawingVisual.Draw(canvas);
            }
            else if (DrawingVisual.Shape is Line)
            {
                DrawingVisual.Draw(canvas);
            }
            if (highlight)
            {
                // The path from GetPath is disposed after its points are copied into a list for
                // LineHighlighter.
                using var sKPath = this.DrawingVisual.GetPath();
                LineHighlighter.Draw(canvas, sKPath.Points.ToList());
            }
        }
    }
}
