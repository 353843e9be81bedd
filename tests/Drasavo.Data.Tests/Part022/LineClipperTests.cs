/*
 * Checks that LineClipper cuts a polyline against a rectangle and returns the inside pieces as
 * separate runs, each starting or ending at the point where a segment crosses the box edge. All
 * three tests use the box spanning 0 to 10 on both axes.
 */
using System.Linq;
using System.Numerics;
using Quamero.GlobeViewer.GlobeView;
using Xunit;

namespace Drasavo.Data.Tests.Part022
{
    public class LineClipperTests
    {
        [Fact]
        public void LineLeavingAndReenteringTheBoxGivesTwoRunsCutAtTheEdge()
        {
            var clipper = new LineClipper(0, 10, 10, 0);
            // The segment (5,5)-(15,5) leaves at x=10, giving (10,5), and (15,8)-(5,8) re-enters
            // at (10,8). SetEquals and Contains check which points each run holds, not their order
            // or the order of the runs.
            var runs = clipper.ClipLine(new[]
            {
                new Vector2(5, 5), new Vector2(15, 5), new Vector2(15, 8), new Vector2(5, 8)
            });

            Assert.Equal(2, runs.Count);
            Assert.Contains(runs, r => r.SetEquals(new[] { new Vector2(5, 5), new Vector2(10, 5) }));
            Assert.Contains(runs, r => r.SetEquals(new[] { new Vector2(10, 8), new Vector2(5, 8) }));
        }

        [Fact]
        public void LineStartingOutsideBeginsAtTheEntryCrossing()
        {
            var clipper = new LineClipper(0, 10, 10, 0);
            // This run is compared as an array, so the order matters: the entry crossing at y=10
            // comes first.
            var runs = clipper.ClipLine(new[] { new Vector2(5, 20), new Vector2(5, 5) });

            var run = Assert.Single(runs);
            Assert.Equal(new[] { new Vector2(5, 10), new Vector2(5, 5) }, run.ToArray());
        }

        [Fact]
        public void LineLeavingTowardsATopCornerIsCutAtTheSideItCrosses()
        {
            // From (5,5) to (-5,11), x reaches 0 halfway along, at y=8, while y reaches 10 only at
            // x≈-3.3, outside the box. So the cut must fall on the side edge, not the top.
            var clipper = new LineClipper(0, 10, 10, 0);

            // out through the left side at y 8, then beyond the top-left corner
            var left = Assert.Single(clipper.ClipLine(new[] { new Vector2(5, 5), new Vector2(-5, 11) }));
            Assert.True(left.SetEquals(new[] { new Vector2(5, 5), new Vector2(0, 8) }));

            // out through the right side at y 8, then beyond the top-right corner
            var right = Assert.Single(clipper.ClipLine(new[] { new Vector2(5, 5), new Vector2(15, 11) }));
            Assert.True(right.SetEquals(new[] { new Vector2(5, 5), new Vector2(10, 8) }));
        }
    }
}
