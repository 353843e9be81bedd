/*
 * Draws a complex line style as repeated symbols placed along a projected line instead of stroking
 * it. For each stamp of the named style, it walks the line's segments and keeps a running arc
 * length scaled by the current context. Each time the next placement distance falls inside the
 * current segment, it places a rotated symbol there. Polygons draw nothing.
 */
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Numerics;
using GlobeView = Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Presenter that renders the stamps of a complex line style along the lines.
    /// </summary>
    public class StampedLinePresenter : ThemedPresenter
    {
        /// <summary>
        /// Key used on every render to look up the style's stamps.
        /// </summary>
        private string lineName;

        public StampedLinePresenter(string lineName)
             : base(new ENCTheme.BrushProvider(ENCTheme.NullBrush),
             ENCTheme.ComplexPen(lineName))
        {
            this.lineName = lineName;
        }

        public override void RenderPolygon(IDrawingVisual visual, GlobeView.GlobeData.Polygon polygon,
            RenderingResult result)
        {
        }

        public override void RenderPolyline(IDrawingVisual visual, GlobeView.GlobeData.Line line,
                   RenderingResult result)
        {
            RenderStampedLineFromSymbols(line, result);
        }

        private void RenderStampedLineFromSymbols(GlobeView.GlobeData.Line line, RenderingResult result)
        {
            // Marked scale dependent because stamp spacing is measured in scaled arc length.
            result.IsScaleDependent = true;
            List<ENCTheme.Stamp> stamps = ENCTheme.GetStamps(lineName);

            if (stamps == null)
                return;

            foreach (ENCTheme.Stamp stamp in stamps)
            {
                // Offset places the first stamp and repeat spaces the later ones, both converted
                // from millimetres to pixels. For example, offset 2 and repeat 10 on a scaled
                // segment from 0 to 15 give stamps at 2 and 12, and the next segment continues
                // from 22.
                float offset = (float)SystemInfo.Primary.MMToPixel(stamp.Offset);
                float repeat = (float)SystemInfo.Primary.MMToPixel(stamp.Repeat);
                float lastScaledArcStart = 0;

                // Next placement distance; it carries over from one segment to the next instead of
                // resetting.
                float lastArc = offset;

                for (int i = 1; i < line.ProjectedPoints.Length; i++)
                {
                    SKPoint pt0 = PointAdapter.Convert(line.ProjectedPoints[i - 1]);
                    SKPoint pt1 = PointAdapter.Convert(line.ProjectedPoints[i]);
                    // Every stamp placed in a segment uses that segment's direction as its
                    // rotation.
                    float rotAngle = (float)ENCTheme.RotationForStamp(pt0, pt1);

                    float deltaArc = PointAdapter.ConvertToVector2(pt1 - pt0).Length();

                    // Arc for this stamp part
                    float lastScaledArcEnd = (float)(lastScaledArcStart
                        + deltaArc * CurrentContext.ScaleTransform);

                    // Every stamp whose arc position lies inside this segment is placed here. If
                    // repeat is zero or negative, the stamp is placed once and the loop stops.
                    while (lastArc < lastScaledArcEnd)
                    {
                        Vector2 v0 = PointAdapter.ConvertToVector2(pt0);
                        Vector2 v1 = PointAdapter.ConvertToVector2(pt1);

                        Vector2 next = NextPoint(lastArc, lastScaledArcStart, lastScaledArcEnd,
                            v0, v1);
                        // A zero vector from NextPoint ends placement in this segment, and once
                        // the result holds over 500 renderings no further stamps are added.
                        if ((next.X == 0 && next.Y == 0) || (result.Renderings.Count > 500))
                        {
                            break;
                        }

                        SKPicture pic = ENCTheme.SymbolAsDrawing(stamp.Symbol, rotAngle);
                        if (pic != null)
                        {
                            var sr = new S57SymbolRendering(pic,
                                                            new SKPoint(next.X, next.Y),
                                                            stamp.Symbol);

                            sr.RotationAngle = rotAngle;

                            result.AddRendering(sr);
                        }

                        lastArc += repeat;
                        if (repeat <= 0)
                        {
                            break;
                        }
                    }

                    // The next segment starts where this one ended, so distances stay continuous
                    // along the line.
                    lastScaledArcStart = lastScaledArcEnd;
                }
            }
        }

        /// <summary>
        /// Linearly interpolates between p0 and p1 by how far arcLength lies between arcStart and
        /// arcEnd; e.g. start 0, end 15 and length 12 give f = 0.8. Returns the zero vector when
        /// the segment has no scaled length or the position lies before its start.
        /// </summary>
        protected Vector2 NextPoint(float arcLength, float arcStart, float arcEnd, Vector2 p0, Vector2 p1)
        {
            if ((arcEnd > arcStart) && (arcLength >= arcStart))
            {
                float f = (arcLength - arcStart) / (arcEnd - arcStart);

                Vector2 v0 = new Vector2((1 - f) * p0.X, (1 - f) * p0.Y);
                float x1 = f * p1.X;
                float y1 = f * p1.Y;
                v0.X += x1;
                v0.Y += y1;
                return v0;
            }


            return new Vector2();
        }
    }
}
