using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class NavigationMathsTests
    {
        // --- Rhumb line: course and distance, also the short way across the date line
        [Fact]
        public void RhumbLineCourseAndDistance()
        {
            var from = new GeogPosition(0, 0);
            var to = new GeogPosition(1, 1);
            Assert.Equal(45, from.RLCourseTo(to), 0);
            Assert.Equal(84.85, from.RLDistTo(to), 0.01);

            var west = new GeogPosition(0, 179);
            var east = new GeogPosition(0, -179);
            Assert.Equal(90, west.RLCourseTo(east), 6);
            Assert.Equal(270, east.RLCourseTo(west), 6);
            Assert.Equal(120, west.RLDistTo(east), 6);
        }

        // --- Rhumb line across the equator: 50N to 45S on one meridian is 95 degrees of latitude
        [Fact]
        public void RhumbLineDistanceAcrossTheEquator()
        {
            Assert.Equal(5700, new GeogPosition(50, 0).RLDistTo(new GeogPosition(-45, 0)), 6);
        }

        // --- Rhumb line from 10E to 100W: the short way is west, for course and distance alike
        [Fact]
        public void RhumbLineCourseGoesTheShortWayWithoutCrossingTheDateLine()
        {
            var from = new GeogPosition(0, 10);
            var to = new GeogPosition(0, -100);
            Assert.Equal(270, from.RLCourseTo(to), 6);
            Assert.Equal(6600, from.RLDistTo(to), 6);
        }

        // --- Nearest neighbour: the parallel search over many positions gives the nearest one
        [Fact]
        public void NearestNeighbourOfManyPositionsIsTheNearest()
        {
            for (int run = 0; run < 20; run++)
            {
                var positions = new List<GeogPosition>();
                for (int i = 0; i < 100000; i++)
                    positions.Add(new GeogPosition(0, 10 - i * 0.00009));

                Assert.Same(positions[positions.Count - 1], new GeogPosition(0, 0).NearestNeighbour(positions));
            }
        }

        // --- Nearest neighbour: the parallel search over many legs gives the nearest leg's position
        [Fact]
        public void NearestNeighbourOfManyLegsIsTheNearest()
        {
            for (int run = 0; run < 20; run++)
            {
                var legs = new List<IRouteGraphLeg>();
                for (int i = 0; i < 100000; i++)
                    legs.Add(new RouteGraphLeg(new GeogPosition(0, 10 - i * 0.00009)));

                Assert.Same(legs[legs.Count - 1].GeogPosition, new GeogPosition(0, 0).NearestNeighbour(legs));
            }
        }

        // --- Great circle: distance in nautical miles, initial course, destination
        [Fact]
        public void GreatCircleCourseAndDistance()
        {
            var start = new GeogPosition(0, 0);
            Assert.Equal(5400, start.GCDistTo(new GeogPosition(0, 90)), 6);
            Assert.Equal(90, GeogPosition.GCInitialCourse(start, new GeogPosition(0, 10)), 6);
            Assert.Equal(45, GeogPosition.GCInitialCourse(start, new GeogPosition(1, 1)), 1);

            var dest = GeogPosition.GCDestination(new GeogPosition(50, -5), 90, 60);
            Assert.Equal(60, new GeogPosition(50, -5).GCDistTo(dest), 6);
            Assert.True(dest.Longitude > -5);
        }

        // --- Two range circles of different radii cross at two points lying on both circles
        [Fact]
        public void CrossingRangeCirclesMeetOnBothCircles()
        {
            var a = new EquationOfCircle(new GPoint(1, 2), 3);
            var b = new EquationOfCircle(new GPoint(3, -1), 4);

            var points = a.GetIntersectionWithCircle(b);

            Assert.Equal(2, points.Count);
            foreach (GPoint p in points)
            {
                Assert.Equal(3, System.Math.Sqrt((p.x - 1) * (p.x - 1) + (p.y - 2) * (p.y - 2)), 9);
                Assert.Equal(4, System.Math.Sqrt((p.x - 3) * (p.x - 3) + (p.y + 1) * (p.y + 1)), 9);
            }
        }

        // --- Mercator: project and back gives the position; y grows northward
        [Fact]
        public void MercatorRoundTrip()
        {
            var m = new MercatorProjection();
            GPoint p = m.Project(new GPoint(-3.5, 50.25));
            GPoint back = m.Deproject(p);

            Assert.Equal(-3.5, back.x, 9);
            Assert.Equal(50.25, back.y, 9);
            Assert.True(m.Project(-3.5, 60).y > p.y);
        }
    }
}
