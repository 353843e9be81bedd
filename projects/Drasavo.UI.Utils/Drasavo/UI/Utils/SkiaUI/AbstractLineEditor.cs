/*
 * Lets the user select and insert points on the selected line of a LineAdorner, from screen
 * positions, for the touch and mouse helpers that derive from it. TrySelectedLinePoint looks for a
 * vertex of the selected line near a position and sets MouseDownOperation to SelectPoint. When no
 * vertex was hit, TryInsertLinePoint looks for a segment near the same position, records the
 * selected line's InsertIndex and sets InsertLinePoint. InsertLinePoint then adds the geographic
 * point at that index and selects it. Callers run the two Try methods on press and act on the
 * resulting MouseDownOperation, which is the state shared with the base helper.
 */
using Drasavo.Data.Navigation;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using GlobeView = Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using System;
using System.Windows;
using Drasavo.Navigation;
using SkiaSharp;
using System.Numerics;
using Drasavo.IO.Spatial;
namespace Drasavo.UI.Utils.SkiaUI
{
    /// <summary>
    /// Shared editor logic for line editing (line point selection and insertion)
    /// </summary>
    public abstract class AbstractLineEditor : AbstractMultiTouchHelper
    {
        /// <summary>
        /// Adorner whose LinesCollection and SelectedLine are read and changed by every method
        /// here; the constructor stores it unchecked, and only TrySelectedLinePoint tests it for
        /// null.
        /// </summary>
        public LineAdorner lineAdorner;


        public AbstractLineEditor(GlobePresenter presenter, LineAdorner activeLineAdorner)
            : base(presenter)
        {
            lineAdorner = activeLineAdorner;
        }
        /// <summary>
        /// Passes through to the selected line's SelectedLinePoint; reads give null and writes are
        /// dropped when no line is selected, so callers can clear it at any time.
        /// </summary>
        public LinePoint SelectedLinePoint
        {
            get
            {
                LinePoint m_SelectedLinePoint = null;
                if (lineAdorner.LinesCollection.SelectedLine != null)
                {
                    m_SelectedLinePoint = lineAdorner.LinesCollection.SelectedLine.SelectedLinePoint;
                }
                return m_SelectedLinePoint;
            }
            set
            {
                if (lineAdorner.LinesCollection.SelectedLine != null)
                {
                    lineAdorner.LinesCollection.SelectedLine.SelectedLinePoint = value;
                }
            }
        }

        /// <summary>
        /// Returns true when a vertex of the selected line lies within AdornerHelper.Proximity
        /// pixels of currentPoint; it then also selects that vertex and sets MouseDownOperation to
        /// SelectPoint. Passing displayEditor true skips the tool-mode check, so a caller outside
        /// LineEdit mode can still hit-test a point for the point editor.
        /// </summary>
        public bool TrySelectedLinePoint(Point currentPoint, bool displayEditor = false)
        {
          
            // The search runs only in LineEdit mode with no press operation in progress, unless
            // displayEditor is set.
            bool isLineEditorTool = GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.LineEdit && MouseDownOperation == MouseDownOperation.None; //No double editor from right click (avoids opening the line point editor on a right click only)
            if (lineAdorner != null && lineAdorner.LinesCollection != null && lineAdorner.LinesCollection.SelectedLine != null)
            {
                double prevDistance = 999999999d;
                // The selection is cleared before the mode check, so even a call that returns
                // false on the next line leaves the selected line with no selected point.
                lineAdorner.LinesCollection.SelectedLine.SelectedLinePoint = null;
                if (displayEditor == false && isLineEditorTool == false ) { return false; }

                foreach (Line line in lineAdorner.LinesCollection)
                {
                    // Only the selected line is searched; other lines in the collection are passed
                    // over.
                    if (line == lineAdorner.LinesCollection.SelectedLine)
                    {
                        foreach (LinePoint linePoint in line.LinePoints)
                        {
                            // Vertices are projected to screen pixels so the distance is in the
                            // same units as currentPoint and Proximity.
                            Vector2 newPoint = GISView.GetPixelPoint(new GPoint(linePoint.Longitude, linePoint.Latitude));

                            SKPoint pixelPoint = new SKPoint(newPoint.X, newPoint.Y);

                            double currentDistance = AdornerHelper.DistanceBetween(new SKPoint((float)currentPoint.X, (float)currentPoint.Y), pixelPoint);


                            // Because prevDistance starts far above any Proximity, the first
                            // vertex in list order within Proximity is taken and the return ends
                            // the search; for example, with vertices 3 and 4 at 5 and 2 pixels
                            // from the touch, vertex 3 is selected.
                            if (currentDistance < AdornerHelper.Proximity)
                            {
                                if (currentDistance < prevDistance)
                                {
                                    prevDistance = currentDistance;
                                    lineAdorner.LinesCollection.SelectedLine.SelectedLinePoint = linePoint;
                                    MouseDownOperation = MouseDownOperation.SelectPoint;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only InsertIndex of LineEditAdorner to assigned if there is a On-Off Half segment point detected
        /// </summary>
        /// <param name="point">Current point/mouse position</param>
        public void TryInsertLinePoint(Point point)
        {
            // Outside LineEdit mode nothing is tested and InsertIndex keeps its previous value.
            if (GlobeViewer.MouseToolMode != GlobeView.MouseToolMode.LineEdit) { return; }

            /// To reset MouseDown operation in case of one-touch
            if (MouseDownOperation == MouseDownOperation.InsertLinePoint)
            {
                // Clearing a leftover InsertLinePoint from an earlier press lets the segment test
                // below run again.
                MouseDownOperation = MouseDownOperation.None;
            }

            // A SelectPoint set by TrySelectedLinePoint on the same press blocks the segment
            // search, so a hit on a vertex takes priority over inserting.
            if (MouseDownOperation == MouseDownOperation.None && lineAdorner.LinesCollection.SelectedLine != null)
            {
                //Loop to find between which line poin to insert
                for (int index = 0; index < lineAdorner.LinesCollection.SelectedLine.Count - 1; index++)
                {
                    LinePoint start = lineAdorner.LinesCollection.SelectedLine.LinePoints[index];
                    LinePoint end = lineAdorner.LinesCollection.SelectedLine.LinePoints[index + 1];

                    // The segment is tested at its own longitude and shifted by 360 degrees either
                    // way, so it is still found when drawn on a neighbouring copy of the world.
                    if (TestProximity(point, start, end, 0) || TestProximity(point, start, end, -360) || TestProximity(point, start, end, 360))
                    {
                        MouseDownOperation = MouseDownOperation.InsertLinePoint;
                        // InsertIndex is the position of the segment's end, so the new point goes
                        // between start and end; for example, a hit on the segment from index 2 to
                        // 3 gives InsertIndex 3. The loop does not stop, so a later matching
                        // segment replaces the index.
                        lineAdorner.LinesCollection.SelectedLine.InsertIndex = lineAdorner.LinesCollection.SelectedLine.IndexOf(end);
                    }
                }
            }
        }


        /// <summary>
        /// Returns true when point lies within AdornerHelper.Proximity pixels of segment A–B, after
        /// both ends are shifted by offset and projected. The point must fall strictly inside the
        /// segment's screen bounding box, so positions beyond either end, or exactly level with an
        /// end, are not matched.
        /// </summary>
        private bool TestProximity(Point point, LinePoint A, LinePoint B, int offset)
        {
            bool returnValue = false;
            Point startPointReal, endPointReal;

            GPoint BPoint = new GPoint(point.X, point.Y);

            startPointReal = GlobeViewer.GetPixelPoint(new GPoint(A.Longitude,A.Latitude).Clone(offset, 0));

            GPoint startPoint = new GPoint(startPointReal.X, startPointReal.Y);

         
            // B is passed through AdornerHelper.DenormaliseForDisplay together with A before
            // projection, and the same offset is then applied to the result.
            GPoint denormalizedPoint = AdornerHelper.DenormaliseForDisplay(A.Point, B.Point, 0);

            endPointReal = GlobeViewer.GetPixelPoint(new GPoint(denormalizedPoint.x, denormalizedPoint.y).Clone(offset, 0));

            GPoint endPoint = new GPoint(endPointReal.X, endPointReal.Y);


            // topY and BottomY are just the larger and smaller pixel Y; with rightX and leftX they
            // bound the segment on screen.
            double topY = Math.Max(startPointReal.Y, endPointReal.Y);
            double BottomY = Math.Min(startPointReal.Y, endPointReal.Y);
            double rightX = Math.Max(startPointReal.X, endPointReal.X);
            double leftX = Math.Min(startPointReal.X, endPointReal.X);

            // A horizontal or vertical segment has no height or width, so its distance is the offset on the other axis
            if (topY == BottomY || rightX == leftX)
            {
                // Example: for a horizontal segment from (0,50) to (100,50), a point at (40,53)
                // matches when 3 is below Proximity, while a point at (100,50) fails the strict X
                // bounds.
                if (topY == BottomY && point.X > leftX && point.X < rightX)
                {
                    returnValue = Math.Abs(point.Y - topY) < AdornerHelper.Proximity;
                }
                else if (rightX == leftX && point.Y > BottomY && point.Y < topY)
                {
                    returnValue = Math.Abs(point.X - leftX) < AdornerHelper.Proximity;
                }
            }
            /// Check whether the point is between the line segment
            else if (point.X > leftX && point.X < rightX && point.Y < topY && point.Y > BottomY)
            {
                // Calculate end point gradient
                double endGradient = EquationOfLine.GetGradient(startPoint, endPoint);

                // Find the gradient of perpendicular line between mid-line segment and mouse position
                double perpendicularGradient = EquationOfLine.GetPerpendicularGradient(startPoint, endPoint);



                // Find the c (indepent term)
                double cOfPerpendicularLine = EquationOfLine.GetC(startPoint, endGradient);
                double cOfRedGPii = EquationOfLine.GetC(BPoint, perpendicularGradient);

                // Get the Intersection of both Line
                GPoint pointAlongLine =
                    EquationOfLine.GetInterSection(endGradient, cOfPerpendicularLine, perpendicularGradient, cOfRedGPii);

                // The distance from the point to the foot of the perpendicular on the segment's
                // line decides the match.
                if (EquationOfLine.DistanceBetween(BPoint, pointAlongLine) < AdornerHelper.Proximity)
                {
                    returnValue = true;
                }

            }
            return returnValue;
        }

        /// <summary>
        /// Converts the screen point to geographic coordinates and inserts it at the InsertIndex
        /// left by TryInsertLinePoint, so a line must be selected and that index must already be
        /// set.
        /// </summary>
        public void InsertLinePoint(Point currentPoint)
        {
            LinePoint selectedPoint = new LinePoint(GlobeViewer.GetGeographicPoint(currentPoint));
           
            lineAdorner.LinesCollection.SelectedLine.Insert(lineAdorner.LinesCollection.SelectedLine.InsertIndex, selectedPoint);

            // Selecting the new point lets later move events drag it.
            SelectedLinePoint = selectedPoint;

        }

    }
}
