// Stands in for ClipperLib 6's ClipperOffset (polygon inflating and deflating), which no
// registry serves; the offsetting is handed on to Clipper2 2.0.0 (Clipper2Lib.ClipperOffset).
using System.Collections.Generic;
using System.Linq;

using Clipper2Lib;

namespace ClipperLib
{
    public class ClipperOffset
    {
        readonly Clipper2Lib.ClipperOffset offset;

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            offset = new Clipper2Lib.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            offset.AddPath(Clipper.ToPath64(path), ToJoinType(joinType), ToEndType(endType));
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            foreach (var path in paths)
            {
                AddPath(path, joinType, endType);
            }
        }

        public void Clear()
        {
            offset.Clear();
        }

        /// <summary>
        /// Positive delta grows closed paths, negative shrinks them.
        /// </summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new Paths64();
            offset.Execute(delta, result);
            solution = result.Select(Clipper.FromPath64).ToList();
        }

        static Clipper2Lib.JoinType ToJoinType(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtRound:
                    return Clipper2Lib.JoinType.Round;
                case JoinType.jtMiter:
                    return Clipper2Lib.JoinType.Miter;
                default:
                    return Clipper2Lib.JoinType.Square;
            }
        }

        static Clipper2Lib.EndType ToEndType(EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedLine:
                    return Clipper2Lib.EndType.Joined;
                case EndType.etOpenButt:
                    return Clipper2Lib.EndType.Butt;
                case EndType.etOpenSquare:
                    return Clipper2Lib.EndType.Square;
                case EndType.etOpenRound:
                    return Clipper2Lib.EndType.Round;
                default:
                    return Clipper2Lib.EndType.Polygon;
            }
        }
    }
}
