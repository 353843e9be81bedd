/*
 * Edits the feature selected on a user-defined cell adorner with the mouse. The handlers use the
 * general MouseDown and MouseUp events, so any button triggers them. For a point feature in
 * add-point mode, a press moves the point to the cursor and a drag keeps it following. For other
 * geometries, a press picks a vertex or an insertion position and a drag moves the picked vertex.
 * A non-point press that picks nothing starts auto-panning, and its release inserts a vertex at
 * the press position when a curve is selected.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using System.Windows;
using System.Windows.Input;

namespace Drasavo.UI.Utils.SkiaUI.MouseHandling
{
    public class MouseHelperEditUserDefinedCell : AbstractUserDefinedCellEditor
    {
        public MouseHelperEditUserDefinedCell(GlobePresenter presenter, global::Quamero.SkiaUI.Utils.Adorners.UserDefinedCellAdorner userDefinedCellAdorner)
            : base(presenter, userDefinedCellAdorner)
        {
            GlobeViewer.MouseDown += GlobeViewer_MouseDown;
            GlobeViewer.MouseMove += GlobeViewer_MouseMove;
            GlobeViewer.MouseUp += GlobeViewer_MouseUp;
        }

        void GlobeViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var selectedFeature = UserDefinedCellAdorner.SelectedFeature;

            if (selectedFeature != null
                && GlobeViewer.CheckIsMouseOver(e))
            {
                StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));

                if (selectedFeature.GeometricPrimitive == GeometricPrimitive.Point)
                {
                    // Only a GM_Point spatial in AddPoint tool mode is moved. In AutoPanningMouse
                    // mode the operation keeps its current value, normally None, so the press pans
                    // instead.
                    var singlePoint = UserDefinedCellAdorner.SelectedFeature.Spatial as GM_Point;

                    if (singlePoint != null && GlobeViewer.MouseToolMode == MouseToolMode.AddPoint)
                    {
                        selectedCurve = null;

                        var geog = GlobeViewer.GetGeographicPoint(StartPoint);

                        // X takes the geographic x (longitude) and Y the geographic y (latitude),
                        // both narrowed to float.
                        singlePoint.X = (float)geog.x;
                        singlePoint.Y = (float)geog.y;

                        MouseDownOperation = MouseDownOperation.AddPoint; // allow drag
                    }
                }
                else
                {
                    TrySelectedPoint(StartPoint);

                    TryInsertLinePoint(StartPoint);
                }

                // The AddPoint state set above becomes AttemptMoveLine, so the point follows the
                // cursor while the button is held.
                if (MouseDownOperation == MouseDownOperation.AddPoint)
                    MouseDownOperation = MouseDownOperation.AttemptMoveLine; // allow drag
                else if (MouseDownOperation == MouseDownOperation.InsertPoint)
                {
                    InsertLinePoint(StartPoint);
                    MouseDownOperation = MouseDownOperation.AttemptMoveLine;
                }
                else if (MouseDownOperation == MouseDownOperation.None)
                {
                    MouseDownOperation = MouseDownOperation.AutoPanningMouseDown;
                    TryInvokeAutoPanningMouse();
                }
            }
        }

        void GlobeViewer_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are handled only in these two tool modes; in any other mode a drag changes
            // nothing.
            if (GlobeViewer.MouseToolMode == MouseToolMode.AutoPanningMouse
                || GlobeViewer.MouseToolMode == MouseToolMode.AddPoint)
            {
                var selectedFeature = UserDefinedCellAdorner.SelectedFeature;

                if (selectedFeature != null
                    && GlobeViewer.CheckIsMouseOver(e))
                {
                    Point point = ApplyViewFactor(e.GetPosition(GlobeViewer));

                    GPoint geoPt = GlobeViewer.GetGeographicPoint(point);

                    // A move without a prior press that set AttemptMoveLine only computes the
                    // position and changes nothing.
                    if (MouseDownOperation == MouseDownOperation.AttemptMoveLine)
                    {
                        if (selectedFeature.GeometricPrimitive == GeometricPrimitive.Point)
                        {
                            var singlePoint = selectedFeature.Spatial as GM_Point;

                            if (singlePoint != null)
                            {
                                singlePoint.X = (float)geoPt.x;
                                singlePoint.Y = (float)geoPt.y;
                            }
                        }
                        else if (selectedPoint != null)
                        {
                            selectedPoint.X = (float)geoPt.x;
                            selectedPoint.Y = (float)geoPt.y;
                        }
                    }
                }
            }
        }

        void GlobeViewer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var selectedFeature = UserDefinedCellAdorner.SelectedFeature;

            if (selectedFeature != null)
            {
                // Point features never get a vertex inserted on release.
                if (selectedFeature.GeometricPrimitive != GeometricPrimitive.Point)
                {
                    if (MouseDownOperation == MouseDownOperation.AutoPanningMouseDown
                        && selectedCurve != null)
                    {
                        InsertLinePoint(StartPoint);
                    }
                }

                // The feature's geometry is refreshed on every release while a feature is
                // selected, whether or not it changed.
                selectedFeature.Spatial.DoUpdate();
            }

            // These resets happen even when no feature is selected; selectedCurve is not cleared
            // here.
            selectedPoint = null;

            MouseDownOperation = MouseDownOperation.None;
        }
    }
}
