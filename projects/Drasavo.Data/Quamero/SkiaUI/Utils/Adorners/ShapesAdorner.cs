/*
 * Strokes a fixed set of shapes as royal-blue outlines, converting each shape to a screen path on
 * every render.
 */
using Drasavo.IO.SHP;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class ShapesAdorner : AdornerBase
    {
        private IEnumerable<Shape> shapes;
        public ShapesAdorner(IGISView gISView, IEnumerable<Shape> shapes) : base(gISView)
        {
            // The sequence is kept as given and enumerated again on each render.
            this.shapes = shapes;
        }

        public ShapesAdorner(IGISView gISView, IEnumerable<Shape[]> shapes) : base(gISView)
        {
            // Arrays of shapes are flattened into one list once, at construction.
            List<Shape> flattened = shapes.SelectMany(a => a).ToList();
            this.shapes = flattened;
        }

        public override void Render(SKCanvas sKCanvas)
        {
            // A new converter is created from the view for every render. Each path and paint is
            // disposed right after its shape is drawn.
            var shapeConverter = new ShapeConverter(this.GISView);
            foreach (var shape in this.shapes)
            {
                using (var paint = new SKPaint
                {
                    Color = SKColors.RoyalBlue,
                    StrokeWidth = 3,
                    IsStroke = true
                })
                using (var p = shapeConverter.GetPolygonPathFromShape(shape))
                {
                    sKCanvas.DrawPath(p, paint);
                }
            }
        }
    }
}
