/*
 * Places a recorded SkiaSharp picture at a projected point: ApplyTransform stores its pixel
 * position, and Render draws the picture rotated by RotationAngle degrees about its own origin and
 * then moved to that position.
 */
using Drasavo.Data;
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{
    public struct S57SymbolRendering: ISkiaRendering
    {
        public int DisplayPriority { get; set; }
        public RenderingType RenderingType { get; set; }
        public SKPicture Picture;
        public SKPoint ProjectedPoint;
        public SKPoint PixelPoint;
        public string symbolName;
        public float RotationAngle = 0;

        public S57SymbolRendering(SKPicture picture, SKPoint point, string symbolName)
        {
            Picture = picture;
            ProjectedPoint = point;
            this.symbolName = symbolName;
            PixelPoint = point;
            RotationAngle = 0f;
            DisplayPriority = 0;
            RenderingType = RenderingType.Vector;
        }

        /// <summary>
        /// As a struct, this updates only the instance it is called on; a copy keeps its earlier
        /// PixelPoint.
        /// </summary>
        public void ApplyTransform(Transforms t)
        {
            var transform = MediaConverter.Matrix( t.full);
            PixelPoint = transform.MapPoint(ProjectedPoint);
        }
        public void Render(SKCanvas canvas)
        {
            try
            {
                var rotationMatrix = SKMatrix.CreateRotationDegrees(RotationAngle);
                var translationMatrix = SKMatrix.CreateTranslation(PixelPoint.X, PixelPoint.Y);

                // PostConcat puts the translation after the rotation, so the symbol turns around
                // its origin before it is moved.
                rotationMatrix = rotationMatrix.PostConcat(translationMatrix);
                canvas.DrawPicture(Picture, ref rotationMatrix);
            }
            catch { }
        }
    }
}
