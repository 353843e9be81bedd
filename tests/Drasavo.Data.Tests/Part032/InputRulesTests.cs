using System;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Xunit;

namespace Drasavo.Data.Tests.Part032
{
    /// <summary>
    /// The non-WPF rules the mouse and touch helpers of Quamero.SkiaUI.WPF and Drasavo.UI.Utils rest on.
    /// </summary>
    public class InputRulesTests
    {
        [Fact]
        public void EveryHelperStartsIdleAndTheEditorsShareTheirModesAndStates()
        {
            // A helper's state starts at the default and is reset under None, Nothing or MouseDown.
            Assert.Equal(default(MouseDownOperation), MouseDownOperation.None);
            Assert.Equal(MouseDownOperation.None, MouseDownOperation.Nothing);
            Assert.Equal(MouseDownOperation.None, MouseDownOperation.MouseDown);
            // The route edit base selects in DistanceBearing mode, its helpers run in the other two.
            Assert.Equal(MouseToolMode.MoveRouteOrPoint, MouseToolMode.DistanceBearing);
            Assert.Equal(MouseToolMode.EditRoute, MouseToolMode.DistanceBearing);
            Assert.Equal(MouseDownOperation.MovingPoint, MouseDownOperation.DragRouteMDIPoint);
            Assert.Equal(MouseDownOperation.InsertPoint, MouseDownOperation.AddRouteMDIPoint2);
            // The line editors' bases set SelectPoint/InsertLinePoint, the mouse editor tests AddPoint/InsertPoint.
            Assert.Equal(MouseDownOperation.AddPoint, MouseDownOperation.SelectPoint);
            Assert.Equal(MouseDownOperation.InsertPoint, MouseDownOperation.InsertLinePoint);
            Assert.Equal(MouseToolMode.LineEdit, MouseToolMode.AutoPanningMouse);
            // MouseHelperRangeBrg's drag mode is the one in which RangeBearingAdorner draws its pair.
            Assert.Equal(MouseToolMode.RangeAndBearing, MouseToolMode.RangeBearingBoth);
            // The states the helpers step through stay distinct from idle and from each other.
            Assert.NotEqual(MouseDownOperation.None, MouseDownOperation.PanningScreen);
            Assert.NotEqual(MouseDownOperation.RubberBandElement, MouseDownOperation.PositionChange);
        }

        [Fact]
        public void TapIsTestedAgainstASegmentByItsNormalDistance()
        {
            // As the route and line editors do: the foot of the normal through the tap.
            var start = new GPoint(0, 0);
            var end = new GPoint(100, 100);
            var tap = new GPoint(60, 40);

            double gradient = EquationOfLine.GetGradient(start, end);
            double normal = EquationOfLine.GetPerpendicularGradient(start, end);
            GPoint foot = EquationOfLine.GetInterSection(gradient, EquationOfLine.GetC(start, gradient), normal, EquationOfLine.GetC(tap, normal));

            Assert.Equal(50, foot.x, 6);
            Assert.Equal(50, foot.y, 6);
            Assert.Equal(Math.Sqrt(200), EquationOfLine.DistanceBetween(tap, foot), 6);
        }

        [Fact]
        public void PointsDraggedOrTestedAcrossTheDateLineStayOnTheShortSide()
        {
            Assert.Equal(-170, GeogPosition.NormalizeLongtitude(190), 6);
            Assert.Equal(179, GeogPosition.NormalizeLongtitude(-181), 6);
            // A leg from 179°E to 179°W is tested the short way, 2° east.
            Assert.Equal(181, AdornerHelper.DenormaliseForDisplay(new GPoint(179, 0), new GPoint(-179, 0)).x, 6);
            Assert.Equal(-181, AdornerHelper.DenormaliseForDisplay(new GPoint(-179, 0), new GPoint(179, 0)).x, 6);
        }

        [Fact]
        public void PointInsertedOnALegGoesBetweenItsEndsWithTheRouteDefaults()
        {
            var route = new Route() { CrossTrackLimit = 185.2 };
            var a = route.AddRoutePoint(50, 0);
            var b = route.AddRoutePoint(50, 1);
            var c = route.AddRoutePoint(51, 1);

            // The route editor's insert: a new point at the index of the leg's end.
            RoutePoint inserted = route.NewRoutePoint(50, 0.5);
            Assert.Equal(3, route.RoutePoints.Count);
            route.Insert(1, inserted);

            Assert.Equal(new[] { a, inserted, b, c }, route.RoutePoints.ToArray());
            Assert.Same(a, inserted.PreviousRoutePoint);
            Assert.Same(b, inserted.NextRoutePoint);
            Assert.Equal(185.2, inserted.CrossTrackLimit, 6);
        }
    }
}
